/*
 * Draws a full-page picture. After the logo-page layers, the image at Image is loaded and
 * stretched over the whole page, and Text is written on it in 48-point black at x 50, 100 points
 * above the vertical middle. Without an Image, only the base layers are drawn.
 */
using System;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ZalsaNix;
public class WrapperPage : LogoPage
{
    public Uri Image { get; set; }
    public string Text { get; set; }
    public WrapperPage(File file) : base(file)
    {
        Text = string.Empty;
        FontSize = 20;
        FontStyle = XFontStyleEx.Bold;
    }

    protected override void OnDraw(XGraphics handle)
    {
        base.OnDraw(handle);
        BitmapImage bitmapimage = null;
        if (Image != null)
        {
            bitmapimage = new BitmapImage(Image);
            handle.DrawImage(Helper.FromBitmapSource(bitmapimage), 0, 0, Width, Height);
            XFont font = new XFont(FontName, 48,XFontStyleEx.Regular);
            handle.DrawString(Text, font, XBrushes.Black, 50, Height / 2 -100);
        }
    }
}
