/*
 * Converts between streams, byte arrays and images. It copies a whole stream into an array, wraps
 * an array in a MemoryStream, and turns a System.Drawing image into a WPF ImageSource by passing
 * it through PNG.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Solredex.CC.DigitalHelper
{
    public static class DigitalConvert
    {
        /// <summary>
        /// 从流的开头读出全部字节
        /// </summary>
        public static byte[] StreamToBytes(Stream stream)
        {
            // Rewinding first means a stream whose position sits at its end after writing still
            // gives all its bytes. The stream must therefore support seeking.
            stream.Position = 0;
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static MemoryStream BytesToStream(this byte[] bytes)
        {
            return new MemoryStream(bytes);
        }

        /// <summary>
        /// System.Drawing 图片转为 WPF ImageSource
        /// </summary>
        public static ImageSource BitmapToImageSource(this System.Drawing.Image image)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            // OnLoad decodes the whole PNG at once, so the returned frame no longer reads from the
            // stream.
            return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }
    }
}
