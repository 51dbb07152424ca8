/*
 * Helpers for a chat window's WPF RichTextBox: inserting chosen or screen-captured pictures,
 * turning the typed message into a wire string, and rebuilding it as a display bubble. Each
 * inserted picture's bytes go into ImageTransferManager.ImageCache under a time-derived hash ID,
 * and the picture control carries that ID in its Tag. GetRichTextBoxBodyConstrue later reads those
 * Tags to emit <pic|ID/> tokens and queue each picture for UDP sending. Construe uses the same
 * Tags to pull GIF bytes back from the cache. Both readers therefore depend on pictures having
 * been inserted through the methods here, so that Tag and cache entry line up.
 */
using CSharpWin;
using Solredex.CC.AppStaticHelper;
using Solredex.CC.ChatModel;
using Solredex.CC.DigitalHelper;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Wpf.GifImage;

namespace Solredex.CC.ChatHelper
{
    public class ChatWindowHelper
    {

        #region 字体相关属性

        /// <summary>
        /// Fills the combo with the sizes 8 through 28 inclusive, 21 entries, then selects by
        /// index. The default of 2 therefore selects size 10, and any index passed must stay within
        /// 0 to 20.
        /// </summary>
        private static void BindFontSize(System.Windows.Controls.ComboBox cbox_FontSize, int def = 2)
        {
            for (int i = 8; i <= 28; i++)
            {
                cbox_FontSize.Items.Add(i);
            }
            cbox_FontSize.SelectedIndex = def;
        }

        #endregion

        #region RichTextBox图片方法

        /// <summary>
        /// Reads the whole file into a new cache entry and registers it before building the
        /// control, so the control's Tag names an entry already in ImageCache. Any failure, such as
        /// an unreadable file or an undecodable image, is swallowed and nothing is inserted. An
        /// entry already added to the cache stays there.
        /// </summary>
        public static void SelectImageInRichTextBox(System.Windows.Controls.RichTextBox richTextBox, FileInfo file)
        {
            try
            {
                // The ID is a hash of a fixed prefix plus the current time as text, and it is the
                // key that every later lookup in ImageCache matches against.
                ImageCacheModel imageCache = new ImageCacheModel()
                {
                    ID = Encryption.HashString("POP-PIC:" + DateTime.Now.ToString()),
                    Extension = file.Extension
                };
                using (System.IO.FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    imageCache.Source = DigitalConvert.StreamToBytes(stream);
                }
                //insert to - cache
                ImageTransferManager.ImageCache.Add(imageCache);
                // This is an exact string comparison, so only a lowercase ".gif" extension takes
                // the animated ImageExpender path. Any other extension, including ".GIF", falls to
                // the plain Image branch.
                if (file.Extension == ".gif")
                {
                    Wpf.GifImage.ImageExpender currentImage = new Wpf.GifImage.ImageExpender();
                    currentImage.Stretch = System.Windows.Media.Stretch.None;
                    // The GIF is decoded from the cached bytes, which are the same bytes later
                    // sent out and read back by Construe.
                    var bm = new System.Drawing.Bitmap(DigitalConvert.BytesToStream(imageCache.Source));


                    currentImage.Image = bm;
                    currentImage.ToolTip = file.Name;
                    // The Tag carries the cache ID, and GetRichTextBoxBodyConstrue and Construe
                    // find the cached picture through it.
                    currentImage.Tag = imageCache.ID;
                    RtbDocumentBlocksAdd(richTextBox, currentImage);
                }
                else
                {
                    // Non-GIF pictures are loaded again from the file path by absolute URI rather
                    // than from the cached bytes.
                    var image = new System.Windows.Controls.Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(file.FullName, System.UriKind.Absolute)),
                        Tag = imageCache.ID,
                        ToolTip = file.Name,
                        Stretch = System.Windows.Media.Stretch.None,
                    };
                    // The picture goes at the end of the document as its own paragraph, not at the
                    // caret.
                    RtbDocumentBlocksAdd(richTextBox, image);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the capture dialog modally; on any result other than OK, nothing is inserted or
        /// cached.
        /// </summary>
        public static void ScreenshotInRichTextBox(System.Windows.Controls.RichTextBox richTextBox)
        {
            CaptureImageTool captureImageForm = new CaptureImageTool();
            if (captureImageForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImageCacheModel imageCache = new ImageCacheModel();
                imageCache.ID = Encryption.HashString("POP-PIC:" + DateTime.Now.ToString());
                imageCache.Extension = ".jpg";

                // Constructing an InlineUIContainer with a TextPointer inserts it at that
                // position, so the screenshot lands at the start of the current selection without
                // an explicit Add. Uniform with DownOnly shrinks a large capture to fit but never
                // enlarges a small one.
                new System.Windows.Documents.InlineUIContainer(new System.Windows.Controls.Image()
                {
                    Tag = imageCache.ID,
                    Source = captureImageForm.Image.BitmapToImageSource(),
                    Stretch = System.Windows.Media.Stretch.Uniform,
                    StretchDirection = System.Windows.Controls.StretchDirection.DownOnly,
                }, richTextBox.Selection.Start);

                // The capture is re-encoded as JPEG in memory, matching the ".jpg" extension
                // recorded above. Unlike file insertion, the cache entry is added only after the
                // control is placed in the document.
                using (MemoryStream stream = new MemoryStream())
                {
                    using (System.Drawing.Bitmap btm = new System.Drawing.Bitmap(captureImageForm.Image))
                    {
                        btm.Save(stream, ImageFormat.Jpeg);
                        imageCache.Source = DigitalConvert.StreamToBytes(stream);
                        //insert to - cache
                        ImageTransferManager.ImageCache.Add(imageCache);
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the editor into one string. Run text is concatenated as is, and each picture
        /// becomes a &lt;pic|ID/&gt; token built from its Tag. As a side effect, each such picture
        /// is queued for UDP sending to ipEndPoint. Example: a paragraph with the Run "hi" followed
        /// by a picture tagged abc yields "hi&lt;pic|abc/&gt;". Paragraphs are joined with no
        /// separator, and blocks other than Paragraph or inlines other than Run and
        /// InlineUIContainer add nothing.
        /// </summary>
        public static string GetRichTextBoxBodyConstrue(System.Windows.Controls.RichTextBox rtb_TalkMessage, IPEndPoint ipEndPoint)
        {
            string str = "";
            FlowDocument doc = rtb_TalkMessage.Document;
            foreach (Block block in doc.Blocks)
            {
                if (block is System.Windows.Documents.Paragraph)
                {
                    Paragraph par = block as System.Windows.Documents.Paragraph;
                    foreach (Inline l in par.Inlines)
                    {
                        if (l is System.Windows.Documents.Run)
                        {
                            Run run = l as System.Windows.Documents.Run;
                            str += run.Text;
                        }
                        else if (l is System.Windows.Documents.InlineUIContainer)
                        {
                            InlineUIContainer iUIContainer = l as System.Windows.Documents.InlineUIContainer;
                            // ImageExpender is checked first; both branches emit the same token
                            // form and differ only in the control type they cast to.
                            if (iUIContainer.Child is ImageExpender)
                            {
                                ImageExpender image = iUIContainer.Child as ImageExpender;
                                str += string.Format("<pic|{0}/>", image.Tag.ToString());
                                ImageTransferManager.ConveyImage(image.Tag.ToString(), ipEndPoint);
                            }
                            else if (iUIContainer.Child is System.Windows.Controls.Image)
                            {
                                System.Windows.Controls.Image image = iUIContainer.Child as System.Windows.Controls.Image;
                                str += string.Format("<pic|{0}/>", image.Tag.ToString());
                                ImageTransferManager.ConveyImage(image.Tag.ToString(), ipEndPoint);
                            }
                        }
                    }
                }
            }

            return str;
        }
        /// <summary>
        /// Builds a display copy of the message: a Border around a two-row Grid. The top row holds
        /// the sender header, and the bottom row is a horizontal WrapPanel with the content in
        /// document order. New controls are created because a WPF element can have only one parent,
        /// and the originals stay in the editor. If anything throws, the error is swallowed and the
        /// Border is returned, possibly with no child.
        /// </summary>
        public static System.Windows.Controls.Border Construe(System.Windows.Controls.RichTextBox rtb_TalkMessage)
        {
            System.Windows.Controls.Border border = new System.Windows.Controls.Border();
            try
            {
                System.Windows.Controls.Grid total_Grid = new System.Windows.Controls.Grid();
                total_Grid.RowDefinitions.Add(new RowDefinition());
                total_Grid.RowDefinitions.Add(new RowDefinition());

                // The header uses the current user's RealName, read while holding a lock on that
                // shared object.
                lock (AppStaticData.CurrentUserInfo)
                {
                    total_Grid = AppendMySelfHead(total_Grid, AppStaticData.CurrentUserInfo.RealName);

                }
                System.Windows.Controls.WrapPanel content = new System.Windows.Controls.WrapPanel();
                content.Margin = new System.Windows.Thickness(3, 3, 3, 3);
                content.Orientation = System.Windows.Controls.Orientation.Horizontal;

                FlowDocument doc = rtb_TalkMessage.Document;

                foreach (Block block in doc.Blocks)
                {

                    if (block is System.Windows.Documents.Paragraph)
                    {
                        Paragraph par = block as System.Windows.Documents.Paragraph;
                        foreach (Inline l in par.Inlines)
                        {
                            if (l is System.Windows.Documents.Run)
                            {
                                Run run = l as System.Windows.Documents.Run;

                                // Each Run becomes its own TextBlock that carries over font
                                // family, size, style and foreground.
                                System.Windows.Controls.TextBlock tbx = new System.Windows.Controls.TextBlock();
                                tbx.Text = run.Text;
                                tbx.FontFamily = run.FontFamily;
                                tbx.FontSize = run.FontSize;
                                tbx.FontStyle = run.FontStyle;
                                tbx.Foreground = run.Foreground;

                                content.Children.Add(tbx);
                            }
                            else if (l is System.Windows.Documents.InlineUIContainer)
                            {
                                System.Windows.Documents.InlineUIContainer iUIContainer = l as System.Windows.Documents.InlineUIContainer;
                                if (iUIContainer.Child is ImageExpender)
                                {
                                    ImageExpender image = new ImageExpender();
                                    image.Visibility = System.Windows.Visibility.Visible;
                                    image.Stretch = System.Windows.Media.Stretch.None;

                                    // The GIF is rebuilt from the cached bytes found by the
                                    // original control's Tag. When no entry matches, the picture
                                    // is left out without notice.
                                    ImageCacheModel imageCache = ImageTransferManager.ImageCache.FirstOrDefault(m => m.ID == (iUIContainer.Child as ImageExpender).Tag.ToString());
                                    if (imageCache != null)
                                    {
                                        image.Image = new System.Drawing.Bitmap(imageCache.Source.BytesToStream());
                                        content.Children.Add(image);
                                    }


                                }
                                else if (iUIContainer.Child is System.Windows.Controls.Image)
                                {
                                    // Only Stretch and the shared ImageSource are carried over to
                                    // the new plain Image.
                                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                                    image.Stretch = (iUIContainer.Child as System.Windows.Controls.Image).Stretch;
                                    image.Source = (iUIContainer.Child as System.Windows.Controls.Image).Source;
                                    content.Children.Add(image);
                                }
                            }
                        }
                    }
                }

                // The WrapPanel goes in row 1, below the header that AppendMySelfHead placed in
                // row 0.
                total_Grid.Children.Add(content);
                Grid.SetRow(content, 1);
                border.Child = total_Grid;
            }
            catch (Exception)
            {

            }
            return border;
        }

        /// <summary>
        /// Adds a horizontal StackPanel with the given name and the current short time, both in
        /// blue, to row 0 of the grid. The grid passed in is changed in place, and the same
        /// instance is returned.
        /// </summary>
        private static System.Windows.Controls.Grid AppendMySelfHead(System.Windows.Controls.Grid Total_Grid, string username)
        {
            System.Windows.Controls.StackPanel stk_UserInformation = new System.Windows.Controls.StackPanel();
            stk_UserInformation.Orientation = System.Windows.Controls.Orientation.Horizontal;

            System.Windows.Controls.TextBlock tbx_Username = new System.Windows.Controls.TextBlock();
            tbx_Username.Text = username;
            tbx_Username.Margin = new System.Windows.Thickness(3, 3, 0, 3);
            tbx_Username.Foreground = System.Windows.Media.Brushes.Blue;


            System.Windows.Controls.TextBlock tbx_DateTime = new System.Windows.Controls.TextBlock();
            tbx_DateTime.Text = DateTime.Now.ToShortTimeString();
            tbx_DateTime.Foreground = System.Windows.Media.Brushes.Blue;
            tbx_DateTime.Margin = new System.Windows.Thickness(3, 3, 0, 3);

            stk_UserInformation.Children.Add(tbx_Username);
            stk_UserInformation.Children.Add(tbx_DateTime);

            Total_Grid.Children.Add(stk_UserInformation);
            Grid.SetRow(stk_UserInformation, 0);
            return Total_Grid;
        }


        /// <summary>
        /// InlineCollection.Add with a UIElement wraps it in an InlineUIContainer, which is the
        /// inline type the two readers above look for. Errors are swallowed, leaving the document
        /// unchanged.
        /// </summary>
        public static void RtbDocumentBlocksAdd(System.Windows.Controls.RichTextBox richTextBox, System.Windows.UIElement uIElement)
        {
            try
            {
                var paragraph = new System.Windows.Documents.Paragraph();
                paragraph.Inlines.Add(uIElement);
                richTextBox.Document.Blocks.Add(paragraph);
            }
            catch (Exception)
            {
            }
        }

        #endregion     

    }
}
