using System.Linq;
using System.Xml.Linq;
using AbApi;
using Xunit;

namespace WashAndGo.Tests.AbApi
{
    public class CommandComparisonTests
    {
        [Fact]
        public void AnElementWithoutOrderCountsAsZeroOnEitherSide()
        {
            var comparison = new CommandComparison<object>();
            // Without an order attribute an element counts as order 0, so it sorts before order 2
            // on either side of the comparison.
            var plain = XElement.Parse("<update />");
            var second = XElement.Parse("<message order=\"2\" />");

            Assert.True(comparison.Compare(plain, second) < 0);
            Assert.True(comparison.Compare(second, plain) > 0);

            // The input is given in reverse, so plain ending up first comes from the comparer and
            // not from the input order.
            var sorted = new[] { second, plain }.OrderBy(e => e, comparison).ToList();
            Assert.Same(plain, sorted[0]);
        }
    }
}
