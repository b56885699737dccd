using System.Collections.Generic;
using AbApi;
using Xunit;

namespace WashAndGo.Tests.AbApi
{
    public class LanguageStringsTests
    {
        [Fact]
        public void ALanguageChangeRefillsTheInstanceAlreadyBoundAndTellsItsListeners()
        {
            var bound = LanguageStrings.Instance;
            var changed = new List<string>();
            bound.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // The value is blanked so that only the reset can bring "New Version" back.
            bound.NeueVersion = "";

            LanguageStrings.ResetInstance();

            // Bindings keep the object they hold, so a reset refills that same instance rather
            // than replacing it.
            Assert.Same(bound, LanguageStrings.Instance);
            Assert.Equal("New Version", bound.NeueVersion);
            Assert.Contains(nameof(LanguageStrings.NeueVersion), changed);
        }
    }
}
