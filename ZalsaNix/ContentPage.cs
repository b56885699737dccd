/*
 * Lays out text lines on one page in two passes. The AddLine overloads fill a Line from the page's
 * font defaults. The Line overload measures it with the page's graphics and accepts it only while
 * YOffset plus the header band plus its height stays above the bottom margin, advancing YOffset. A
 * false result tells the caller the page is full, as TreeLine relies on. OnDraw later replays the
 * accepted lines from the top, drawing each one's backgrounds, icon, additions, bold text and
 * wrapped rows with its own running offset.
 */
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ZalsaNix;
public class ContentPage : LogoPage
{
    /// <summary>
    /// Running layout position that AddLine uses to decide fit; it only grows as lines are
    /// accepted, and OnDraw does not read it.
    /// </summary>
    public double YOffset { get; set; }
    /// <summary>
    /// Extra vertical gap in points after each line, used both when fitting and after every wrapped
    /// row when drawing.
    /// </summary>
    public double LineSpace { get; set; }

    /// <summary>
    /// Lines accepted by AddLine, kept in insertion order for OnDraw.
    /// </summary>
    private readonly List<Line> _lines = new List<Line>();
    public ContentPage(File file) : base(file)
    {
        // Layout starts at the top margin; the header band is set after construction, so AddLine
        // adds LogoHeight when it checks the space left.
        YOffset = Margin.Top;
        LineSpace = 5;
    }

    /// <summary>
    /// These overloads differ only in which of text size, style and font name replace the page
    /// defaults copied from File; all of them delegate to AddLine(Line).
    /// </summary>
    public bool AddLine(string text, float fontSize, XFontStyleEx style)
    {
        return AddLine(new Line()
        {
            Text = text,
            Color = FontColor,
            Style = style,
            FontSize = fontSize,
            FontName = FontName,
        });
    }

    public bool AddLine(string text, XFontStyleEx style)
    {
        return AddLine(new Line()
        {
            Text = text,
            Color = FontColor,
            Style = style,
            FontSize = FontSize,
            FontName = FontName,
        });
    }

    public bool AddLine(string text, float fontSize, string fontName)
    {
        return AddLine(new Line()
        {
            Text = text,
            Color = FontColor,
            Style = FontStyle,
            FontSize = fontSize,
            FontName = fontName,
        });
    }

    public bool AddLine(string text, float fontSize)
    {
        return AddLine(new Line()
        {
            Text = text,
            Color = FontColor,
            Style = FontStyle,
            FontSize = fontSize,
            FontName = FontName,
        });
    }
    public bool AddLine(string text)
    {

        return AddLine(new Line()
        {
            Text = text,
            Color = FontColor,
            Style = FontStyle,
            FontSize = FontSize,
            FontName = FontName,
        });
    }
    /// <summary>
    /// Returns true and records the line when it fits, otherwise false with the list unchanged.
    /// Example: with YOffset 40, no header, a 15-point-tall line and an 842-point-high page, the
    /// line fits because 40 + 15 &lt; 842 - 180, and YOffset becomes 40 + 15 + 5 + SpaceBelow.
    /// </summary>
    public bool AddLine(Line line)
    {
        var result = false;
        XSize size =line.GetTextSize(Graphics);
        // Background lines reserve 100 points for the rounded box that OnDraw paints, and the
        // reservation is made before the fit check.
        if (line.HasBackground)
        {
            YOffset += 100;
        }
        if (YOffset + LogoHeight + size.Height < Height - Margin.Bottom)
        {
            YOffset += size.Height;
            YOffset += LineSpace;
            YOffset += line.SpaceBelow;
            _lines.Add(line);
            result = true;
        }
        return result;
    }

    protected override void OnDraw(XGraphics handle)
    {
        base.OnDraw(handle);
        // Drawing restarts from the origin AddLine counts from, below the header band, so the
        // added lines are placed again in order rather than using YOffset.
        var yOffset = Margin.Top + LogoHeight;

        foreach (Line line in _lines)
        {
            double xOffset = Margin.Left;
            XFont xFont = new XFont(line.FontName, line.FontSize, line.Style);
            XSize size = line.GetTextSize(handle);
            // Extra spacing for background lines, added both to each row's baseline and to the
            // step between rows.
            int offset = 0;

            if (line.HasBackground)
            {
                offset = 10;
                handle.DrawRoundedRectangle(XPens.White, new XSolidBrush(XColor.FromArgb(214, 223, 255)),Margin.Left,yOffset + size.Height + 10,500,197,30,40);
            }

            if (line.HasGradientBackground)
            {
                // The gradient strip is read from Assets/Images/Rectangle.png beside the executing
                // assembly and stretched across the full page width at 38 points tall.
                var image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), "Assets/Images/Rectangle.png")));
                handle.DrawImage(Helper.FromBitmapSource(image),0,yOffset, Width,38);
            }

            if (line.Icon != null)
            {
                // Lines whose text contains " - " have their icon indented 33 points.
                if (line.Text.Contains(" - "))
                {
                    xOffset += 33;
                }
                // Centres the icon vertically on the text height and then moves it 5.5 points
                // down; the text starts 3 points to the right of the icon.
                handle.DrawImage(line.Icon, xOffset, yOffset + 2.5 + (size.Height / 2 - line.Icon.PointHeight / 2) + 3 , line.Icon.PointWidth, line.Icon.PointHeight);
                xOffset += line.Icon.PointWidth + 3;
            }

            if(line.RightAdditions.Count >0)
            {
                // Right additions run right to left from the right margin, each ending at the
                // current x with a 15-point gap after it. Example: on a 595-point page with a
                // 40-point margin, a 30-point-wide first item starts at 525.
                double xRightAdditions = Width - Margin.Right;
                foreach (LineBase addItem in line.RightAdditions)
                {
                    XFont rightFont = new XFont(addItem.FontName, addItem.FontSize, addItem.Style);
                    XSize additionSize = addItem.GetTextSize(handle);
                    xRightAdditions -= additionSize.Width;
                    handle.DrawString(addItem.Text,rightFont,addItem.Color, xRightAdditions, yOffset + size.Height);
                    xRightAdditions -= 15;
                }
            }

            if(line.CenterAdditions.Count >0)
            {
                // Each centre addition moves left by half its width plus 15, so they step leftward
                // instead of sharing one centre; each also pushes yOffset down by one text height
                // plus 10.
                double xCenterAdditions = Width / 2;
                
                foreach (LineBase addItem in line.CenterAdditions)
                {
                    XFont centerFont = new XFont(addItem.FontName, addItem.FontSize, addItem.Style);
                    XSize additionSize = addItem.GetTextSize(handle);
                    xCenterAdditions -= additionSize.Width / 2;
                    handle.DrawString(addItem.Text,centerFont,addItem.Color, xCenterAdditions, yOffset + size.Height + 25);
                    xCenterAdditions -= 15;
                    yOffset += (size.Height + 10);
                }
            }

            if(line.BoldText != null)
            {
                // Uses a fixed Poppins Bold face two points larger, placed 5 points after where
                // the line's text would end if it were not wrapped.
                XFont boldFont = new XFont("Poppins Bold", line.FontSize + 2, XFontStyleEx.Bold);
                XSize boldSize = line.GetTextSize(handle);
                handle.DrawString(line.BoldText.ToString(),boldFont,line.Color,boldSize.Width + Margin.Left + 5, yOffset + boldSize.Height);
            }

            // Wraps to the width that is left after the icon, so the rows of a line with an icon
            // are narrower.
            var measured  = Helper.GetMeasureString(line.Text, Width - xOffset - Margin.Right, xFont, handle);
            foreach (string s in measured)
            {
                handle.DrawString(s, xFont, line.Color, xOffset, yOffset + size.Height + offset);
                // Background lines add 20 more points per row on top of this step.
                yOffset += (size.Height + LineSpace + offset);
                if(line.HasBackground)
                {
                    yOffset += 20;
                }
            }
            yOffset += line.SpaceBelow;
        }
    }
}
