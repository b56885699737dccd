/*
 * Adds per-line extras that ContentPage draws: right-aligned and centred text additions, two kinds
 * of background, and bold text placed after the line.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace ZalsaNix;
public class Line : LineBase
{
    public List<LineBase> RightAdditions { get; set; }
    public List<LineBase> CenterAdditions { get; set; }
    public bool HasGradientBackground { get; set; }
    public bool HasBackground { get; set; }
    public object BoldText { get; set; }

    public Line()
    {
        RightAdditions = new List<LineBase>();
        CenterAdditions = new List<LineBase>();
    }
}
