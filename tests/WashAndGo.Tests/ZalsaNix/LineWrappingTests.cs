using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Xunit;

namespace WashAndGo.Tests.ZalsaNix
{
    /// <summary>
    /// ZalsaNix's pages keep WPF margins and do not load under Mono; the row wrapping that
    /// TreeLine flows over pages with runs on PDFsharp alone.
    /// </summary>
    public class LineWrappingTests
    {
        [Fact]
        public void LongTextIsCutIntoRowsThatFitTheWidth()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            }
            var handle = XGraphics.CreateMeasureContext(new XSize(600, 800), XGraphicsUnit.Point, XPageDirection.Downwards);
            var font = new XFont("Poppins", 12);
            var text = string.Concat(Enumerable.Repeat("C:\\Users\\Temp\\cache-file.tmp ", 20));

            var rows = global::ZalsaNix.Helper.GetMeasureString(text, 200, font, handle);

            Assert.True(rows.Length > 1);
            Assert.Equal(text, string.Concat(rows));
            Assert.All(rows, r => Assert.True(handle.MeasureString(r, font).Width <= 200));
            Assert.Single(global::ZalsaNix.Helper.GetMeasureString("short", 200, font, handle));
        }
    }
}
