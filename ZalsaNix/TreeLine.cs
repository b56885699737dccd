/*
 * Flows a tree of lines across as many ContentPages as needed. AddToFile asks the callback for a
 * first page, and AddSubTrees then walks the tree depth-first. Each level is wrapped to the page's
 * content width, each row is offered to the current page, and a rejected row goes onto a fresh
 * page from the callback. The current page is passed by ref, so children and later siblings
 * continue on whichever page the previous row ended.
 */
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace ZalsaNix;

public class TreeLine : Line
{
    /// <summary>
    /// Child lines placed directly after this line and before its next sibling.
    /// </summary>
    public List<TreeLine> SubLines { get; set; }

    public TreeLine()
    {
        SubLines = new List<TreeLine>();
    }

    public static void AddToFile(List<TreeLine> content, CreateNewPageEvent newPage)
    {
        ContentPage currentPage = newPage();
        AddSubTrees(content, ref currentPage, newPage, 0);
    }
    /// <summary>
    /// Splits each line into wrapped rows; only the first row keeps the icon and additions, and
    /// only the last keeps the bold text and the children.
    /// </summary>
    private static List<TreeLine> LineMeasure(List<TreeLine> treelines, double width, XGraphics handle)
    {
        List<TreeLine> result = new List<TreeLine>();

        foreach (var sub in treelines)
        {
            string[] lines;
            // Blank text still yields one empty row, so the line keeps its spacing, bold text and
            // children.
            if (string.IsNullOrWhiteSpace(sub.Text))
            {
                lines = new string[] { "" };
            }
            else
            {
                lines = Helper.GetMeasureString(sub.Text, width, new XFont(sub.FontName, sub.FontSize, sub.Style), handle);
            }

            

            for (int i = 0; i < lines.Length; i++)
            {
                result.Add(new TreeLine()
                {
                    Text = lines[i],
                    FontName = sub.FontName,
                    Color = sub.Color,
                    FontSize = sub.FontSize,
                    Style = sub.Style,
                    HasBackground = sub.HasBackground,
                    HasGradientBackground = sub.HasGradientBackground,
                    SpaceBelow = sub.SpaceBelow
                });
                if (i == 0)
                {
                    result[result.Count - 1].Icon = sub.Icon;
                    // The addition lists are shared with the source line, not copied.
                    result[result.Count-1].RightAdditions = sub.RightAdditions;
                    result[result.Count-1].CenterAdditions = sub.CenterAdditions;
                }
            }
            // Example: a line wrapped into rows A and B gives A the icon and additions and B the
            // bold text and the wrapped children.
            result[result.Count - 1].BoldText = sub.BoldText;
            result[result.Count - 1].SubLines = LineMeasure(sub.SubLines, width, handle);
        }
        return result;
    }

    private static void AddSubTrees(List<TreeLine> lines, ref ContentPage currentPage, CreateNewPageEvent newPage, int tab)
    {
        // Wrapping uses a measure-only context sized like the page instead of any page's graphics.
        var handle = XGraphics.CreateMeasureContext(new XSize(currentPage.Width, currentPage.Height), XGraphicsUnit.Point, XPageDirection.Downwards);
        // Each recursion level wraps its own list again, including SubLines the parent's
        // LineMeasure call already wrapped.
        lines = LineMeasure(lines, currentPage.Width - currentPage.Margin.Right - currentPage.Margin.Left,handle);

        for (int i = 0; i < lines.Count; i++)
        {
            bool result;
            // Copies the row into a plain Line without SubLines, which the recursive call below
            // places instead.
            result = currentPage.AddLine(new Line()
            {
                Text = lines[i].Text,
                Color = lines[i].Color,
                FontName = lines[i].FontName,
                FontSize = lines[i].FontSize,
                Style = lines[i].Style,
                Icon = lines[i].Icon,
                HasBackground = lines[i].HasBackground,
                RightAdditions = lines[i].RightAdditions,
                CenterAdditions = lines[i].CenterAdditions,
                HasGradientBackground = lines[i].HasGradientBackground,
                SpaceBelow = lines[i].SpaceBelow,
                BoldText = lines[i].BoldText
            });
            if (!result)
            {
                // After a rejection a new page is always started, and the row is added there with
                // no further page change for it.
                currentPage = newPage();
                currentPage.AddLine(new Line()
                {
                    Text = lines[i].Text,
                    Color = lines[i].Color,
                    FontName = lines[i].FontName,
                    FontSize = lines[i].FontSize,
                    Style = lines[i].Style,
                    Icon = lines[i].Icon,
                    HasBackground = lines[i].HasBackground,
                    RightAdditions = lines[i].RightAdditions,
                    CenterAdditions = lines[i].CenterAdditions,
                    HasGradientBackground = lines[i].HasGradientBackground,
                    SpaceBelow = lines[i].SpaceBelow,
                    BoldText = lines[i].BoldText
                });
            }
            // Recursing right after each row keeps children directly below their parent, even
            // across page breaks.
            AddSubTrees(lines[i].SubLines, ref currentPage, newPage, tab + 1);
        }
    }
}
