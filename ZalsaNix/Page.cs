/*
 * Binds a drawable page to a File. The constructor registers the page in the file's list, appends
 * a PDF page, opens graphics on it and copies the file's font defaults. Margin is read live from
 * the file. Draw runs the OnDraw chain, whose base fills the page with Color before subclasses
 * paint over it.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Windows;

namespace ZalsaNix;
public class Page
{
    public string FontName { get; set; }
    public float FontSize { get; set; }
    public XFontStyleEx FontStyle { get; set; }
    public XBrush FontColor { get; set; }
    public Thickness Margin
    {
        get
        {
            return BaseFile.Margin;
        }
    }
    public double Width
    {
        get
        {
            return BasePage.Width.Value;
        }
    }
    public double Height
    {
        get
        {
            return BasePage.Height.Value;
        }
    }
    public File BaseFile { get; private set; }
    protected XGraphics Graphics { get; set; }
    internal PdfPage BasePage { get; set; }
    public XColor Color { get; set; }


    public Page(File file)
    {
        Color = XColors.White;
        BaseFile = file;
        BaseFile.Pages.Add(this);
        // Pages appear in the PDF in construction order, whenever Draw runs.
        BasePage = BaseFile.Document.AddPage();
        Graphics = XGraphics.FromPdfPage(BasePage);
        FontColor = file.FontColor;
        FontName = file.FontName;
        FontSize = file.FontSize;
        FontStyle = file.FontStyle;
    }


    public void Draw()
    {
        OnDraw(Graphics);
    }

    protected virtual void OnDraw(XGraphics handle)
    {
        Graphics.DrawRectangle(new XSolidBrush(Color), 0, 0, Width, Height);
    }

}
