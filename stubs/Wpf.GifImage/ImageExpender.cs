// Stand-in for Wpf.GifImage.ImageExpender, the animated-GIF control of the Wpf.GifImage library, which no package serves.
using Solredex.CC.DigitalHelper;
using System;
using System.Drawing;

namespace Wpf.GifImage
{
    /// <summary>
    /// 显示 GIF 动画的 WPF 图片控件
    /// </summary>
    public class ImageExpender : System.Windows.Controls.Image
    {
        private Bitmap m_Image;

        public Bitmap Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
                Source = m_Image.BitmapToImageSource();
                ImageAnimator.Animate(m_Image, OnFrameChanged);
            }
        }

        private void OnFrameChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ImageAnimator.UpdateFrames(m_Image);
                Source = m_Image.BitmapToImageSource();
            }));
        }
    }
}
