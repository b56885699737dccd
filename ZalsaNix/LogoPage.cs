using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.IO;

namespace ZalsaNix;
/// <summary>
/// Page that draws the header banner, watermark and footer beneath its content.
/// </summary>
public class LogoPage : Page
{
    public XImage Header { get; set; }
    public XImage Footer { get; set; }
    public XImage WaterMark { get; set; }
    public double LogoWidth { get; private set; }
    /// <summary>
    /// Height of the header band: 103 points while a header image is set, otherwise 0.
    /// </summary>
    public double LogoHeight => Header != null ? 103 : 0;
    public string FooterText { get; set; }
    public string HeaderText { get; set; }

    public LogoPage(File file) : base(file) { }

    /// <summary>
    /// Draw order matters: the watermark is drawn after the header, and subclasses draw their
    /// content afterwards, on top.
    /// </summary>
    protected override void OnDraw(XGraphics handle)
    {
        base.OnDraw(handle);
        if (Header != null)
        {
            handle.DrawImage(Header, 0, Margin.Top, Width, LogoHeight);
            LogoWidth = Header.PointWidth;

            if (HeaderText != null)
            {
                XFont font = new XFont(FontName, 16, FontStyle);
                XSize size = handle.MeasureString(HeaderText,font);
                // Places the header text 50 points from the right edge, its baseline half a text
                // height below the middle of the header band.
                handle.DrawString(HeaderText, font, XBrushes.White, Width - (size.Width + 50), Margin.Top + (LogoHeight + size.Height) / 2);
            }
        }
        if(WaterMark != null)
        {
            // Stretched to full width and aligned to the bottom edge of the page.
            handle.DrawImage(WaterMark,0, Height - WaterMark.PointHeight, Width, WaterMark.PointHeight);
        }
        if (Footer != null)
        {
            handle.DrawImage(Footer,Margin.Left, Height - 50,Footer.PointWidth, Footer.PointHeight);
            if(FooterText != null)
            {
                if(Footer != null)
                {
                    XFont font = new XFont(FontName, 10, FontStyle);
                    handle.DrawString(FooterText, font, FontColor, Width - 250,Height - 27);
                }
            }
        }
    }
}
