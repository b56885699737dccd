/*
 * Holds one piece of text with its font, colour, optional icon and trailing spacing, defaulting to
 * regular 12-point Poppins in black. GetTextSize measures the whole text as a single unwrapped row
 * with these settings.
 */
using PdfSharp.Drawing;

namespace ZalsaNix;
public class LineBase
{
    public XImage Icon { get; set; }
    public string Text { get; set; }
    public string FontName { get; set; }
    public float FontSize { get; set; }
    public XFontStyleEx Style { get; set; }
    public XBrush Color { get; set; }
    public double SpaceBelow { get; set; }

    public LineBase()
    {
        FontName = "Poppins";
        FontSize = 12;
        Style = XFontStyleEx.Regular;
        Color = XBrushes.Black;
    }

    public XSize GetTextSize(XGraphics handle)
    {
        return handle.MeasureString(Text, new XFont(FontName, FontSize, Style));
    }
}
