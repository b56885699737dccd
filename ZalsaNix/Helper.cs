/*
 * Wraps text to a width by measuring it with PDFsharp, and converts WPF bitmaps into PDFsharp
 * images. The array overload repeatedly cuts off the longest prefix that fits and continues with
 * the remainder, so breaks fall at any character, not only at word boundaries.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;

namespace ZalsaNix;
internal class Helper
{
    /// <summary>
    /// Returns at least one row, even for empty text. It expects every single character to fit the
    /// width, because an empty prefix leaves the remainder unchanged.
    /// </summary>
    public static string[] GetMeasureString(string text, double width, XFont font, XGraphics handle)
    {
        List<string> strings = new List<string>();
        do
        {
            bool changed;
            var line = GetMeasureString(text, "", width, font, handle, out changed);
            strings.Add(line);
            text = text.Substring(line.Length);
        } while (text.Length > 0);
        return strings.ToArray();
    }
    /// <summary>
    /// Binary search for the longest prefix that still measures within width once end is appended;
    /// last is the shortest length known to be too wide, lastlast the longest known to fit. Example
    /// with 10 characters where 6 fit: i goes 10, 5, 7, 6, then stays at 6, which is returned.
    /// </summary>
    public static string GetMeasureString(string text, string end, double width, XFont font, XGraphics handle, out bool changed)
    {
        changed = false;
        
        XSize size = handle.MeasureString(text, font);

        if (size.Width > width)
        {
            changed = true;
                
            size.Width = width + 1;

            int i = text.Length;
            int last = 0;
            int lastlast = 0;
            int laststart = -1;
                    
            while (laststart != i || size.Width > width)
            {
                size = handle.MeasureString(text.Substring(0, i) + end, font);
                laststart = i;

                if (size.Width > width)
                {
                    last = i;
                    i -= (last - lastlast) / 2;
                }
                else
                {
                    lastlast = i;
                    i += (last - lastlast) / 2;
                }

                // When the step rounds to zero on a length that is too wide, stepping back one
                // character ensures progress; at zero characters an empty string is returned.
                if (i == laststart)
                {
                    if (size.Width > width)
                    {
                        if (i == 0)
                        {
                            return "";
                        }
                        i--;
                    }
                }
            }

            text = text.Substring(0, i) + end;
        }
        return text;
    }
    /// <summary>
    /// PDFsharp's core build reads images from streams only, so the bitmap is handed over as PNG.
    /// </summary>
    public static XImage FromBitmapSource(BitmapSource bitmap)
    {
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        var stream = new MemoryStream();
        encoder.Save(stream);
        stream.Position = 0;
        return XImage.FromStream(stream);
    }
}
