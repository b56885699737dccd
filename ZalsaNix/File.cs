/*
 * Holds the PDF document, its page list and the margin and font defaults that each Page copies
 * when it is constructed. Create draws every page in list order, collecting any exception a page
 * throws instead of stopping, and returns the same document the pages were appended to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace ZalsaNix;
public class File
{
    public Thickness Margin { get; set; }
    internal PdfDocument Document { get; private set; }
    public List<Page> Pages { get; private set; }
    public string FontName { get; set; }
    public float FontSize { get; set; }
    public XFontStyleEx FontStyle { get; set; }
    public XBrush FontColor { get; set; }

    public File()
    {
        LoadFonts();
        Document = new PdfDocument();
        Pages = new List<Page>();
        // Thickness takes left, top, right and bottom, so 180 is the bottom margin at which
        // ContentPage stops accepting lines.
        Margin = new Thickness(40, 40, 40, 180);
        FontName = "Poppins";
        FontSize = 12;
        FontStyle = XFontStyleEx.Regular;
        FontColor = XBrushes.Black;
    }

    public virtual PdfDocument Create(out List<Exception> exceptions)
    {
        exceptions = new List<Exception>();
        foreach (var page in Pages)
        {
            try
            {
                page.Draw();
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }
        }
        return Document;
    }

    /// <summary>
    /// Sets the process-wide font resolver once; PDFsharp does not load fonts from pack URIs, so
    /// the fail-safe resolver that ships with it serves every family name.
    /// </summary>
    public void LoadFonts()
    {
        if (GlobalFontSettings.FontResolver == null)
        {
            GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        }
    }
}
