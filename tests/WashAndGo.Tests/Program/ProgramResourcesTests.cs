using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Model.Enums;
using Xunit;

namespace WashAndGo.Tests.Program
{
    /// <summary>
    /// The resources the program looks up: the images at its pack URIs and the glyph of every category.
    /// </summary>
    public class ProgramResourcesTests
    {
        [Fact]
        public void TheImagesThePackUrisNameAreInTheProgram()
        {
            var names = new List<string>();
            // WPF resources compiled into the assembly sit in WashAndGo.g.resources under
            // lower-case relative paths.
            using (var reader = new ResourceReader(typeof(FileDuplicatesCategory).Assembly.GetManifestResourceStream("WashAndGo.g.resources")))
            {
                IDictionaryEnumerator entries = reader.GetEnumerator();
                while (entries.MoveNext())
                {
                    names.Add((string)entries.Key);
                }
            }

            // OnboardingViewModel's images, NotificationService's icon, the result tree's and PDF report's icons.
            var expected = Enumerable.Range(0, 5).Select(view => $"resources/images/onboarding/onboarding{view}.png")
                .Concat(new[] { "resources/images/icon.ico", "resources/icons/visualbasic.ico", "resources/icons/pdf-deleteicon.ico",
                    "resources/icons/pdf-changed.ico", "resources/icons/pdf-rebooticon.ico", "resources/icons/pdf-skippedicon.ico" });
            // Only missing names fail the test; extra resources are allowed.
            Assert.Empty(expected.Except(names));
        }

        [Fact]
        public void EveryCategoryHasAGlyph()
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Glyphs.xaml is loaded by a relative path, so it must be copied next to the test
            // binaries. Its keys are the x:Key attributes.
            var keys = XDocument.Load("Glyphs.xaml").Root.Elements().Select(e => (string)e.Attribute(x + "Key")).ToList();

            var categories = Enum.GetNames(typeof(CleaningCategory)).Concat(Enum.GetNames(typeof(FileDuplicatesCategory)));
            // Every name of both enums needs a key of the form name plus "Glyph", for example
            // TempGlyph.
            Assert.Empty(categories.Select(category => category + "Glyph").Except(keys));
        }
    }
}
