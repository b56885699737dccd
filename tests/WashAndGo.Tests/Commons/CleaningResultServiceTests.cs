using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Common.Services;
using Xunit;

namespace WashAndGo.Tests.Commons
{
    [Collection("Environment")]
    public class CleaningResultServiceTests
    {
        [Fact]
        public void StoredResultsKeepTheAllTimeTotalsInResultsJson()
        {
            using (var store = new CommonsStore())
            {
                var service = new CleaningResultService(null, store.App);
                service.StoreLastCleaningValues(new CleaningResultValueObject { SizeInMB = 100, CategoryResults = { new CleaningCategoryResult(CleaningCategory.Temp, 100, 10) } });
                service.StoreLastCleaningValues(new CleaningResultValueObject { SizeInMB = 25, CategoryResults = { new CleaningCategoryResult(CleaningCategory.Temp, 20, 2), new CleaningCategoryResult(CleaningCategory.Cache, 5, 1) } });

                // A new instance reads back only what the first one stored.
                var reloaded = new CleaningResultService(null, store.App);

                Assert.Equal(25, reloaded.LastCleaningResult.SizeInMB);
                // The totals are 100 + 25 = 125 MB, and for Temp 100 + 20 = 120 MB and 10 + 2 = 12
                // items. Cache appears only in the second result.
                Assert.Equal(125, reloaded.AllTimeCleaningResult.SizeInMB);
                Assert.Collection(reloaded.AllTimeCleaningResult.CategoryResults,
                    temp => Assert.Equal((CleaningCategory.Temp, 120d, 12), (temp.CleaningCategory, temp.SizeInMB, temp.ItemsDeleted)),
                    cache => Assert.Equal((CleaningCategory.Cache, 5d, 1), (cache.CleaningCategory, cache.SizeInMB, cache.ItemsDeleted)));
            }
        }
    }
}
