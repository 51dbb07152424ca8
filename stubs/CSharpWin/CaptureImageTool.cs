// Stand-in for CSharpWin.CaptureImageTool, the screen-capture dialog of the CSharpWin library, which no package serves.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CSharpWin
{
    /// <summary>
    /// 截图窗口：显示整个屏幕，拖出一块后返回 OK 与该块图片；Esc 取消
    /// </summary>
    public class CaptureImageTool : Form
    {
        private Bitmap m_Screen;
        private Point m_Start;
        private Rectangle m_Selection;

        public Image Image { get; private set; }

        public CaptureImageTool()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            m_Screen = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics graphics = Graphics.FromImage(m_Screen))
            {
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = bounds;
            BackgroundImage = m_Screen;
            DoubleBuffered = true;
            KeyPreview = true;
            Cursor = Cursors.Cross;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_Start = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_Selection = Rectangle.FromLTRB(Math.Min(m_Start.X, e.X), Math.Min(m_Start.Y, e.Y), Math.Max(m_Start.X, e.X), Math.Max(m_Start.Y, e.Y));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (m_Selection.Width > 0 && m_Selection.Height > 0)
            {
                Image = m_Screen.Clone(m_Selection, m_Screen.PixelFormat);
                DialogResult = DialogResult.OK;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(Pens.Red, m_Selection);
        }
    }
}
