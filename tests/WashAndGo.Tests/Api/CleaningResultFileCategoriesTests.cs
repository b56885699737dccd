using ChuckCore.Model;
using ChuckCore.Model.Results;
using WashAndGo.Api.Model;
using WashAndGo.Api.Results.ResultTree;
using Xunit;

namespace WashAndGo.Tests.Api
{
    public class CleaningResultFileCategoriesTests
    {
        [Fact]
        public void TheFreedSpaceIsSummedByFileCategory()
        {
            var result = new CleaningResultValueObject
            {
                SizeInMB = 122,
                CategoryResults =
                {
                    new CleaningCategoryResult(CleaningCategory.Temp, 100, 10),
                    new CleaningCategoryResult(CleaningCategory.Logs, 10, 3),
                    new CleaningCategoryResult(CleaningCategory.Cache, 5, 1),
                    new CleaningCategoryResult(CleaningCategory.BrowserData, 7, 2),
                    new CleaningCategoryResult(CleaningCategory.OfficeMeta, 0, 4),
                }
            };

            Assert.Equal(122, result.Size);
            Assert.Equal(100, result.fileCats[Filecategories.temp]);
            Assert.Equal(10, result.fileCats[Filecategories.logfiles]);
            // Cache 5 and BrowserData 7 both count as misc: 5 + 7 = 12.
            Assert.Equal(12, result.fileCats[Filecategories.misc]);
            // OfficeMeta is counted under uncritical by its size of 0; its 4 items add nothing.
            Assert.Equal(0, result.fileCats[Filecategories.uncritical]);
            // A file category that no result in the list falls under has no entry at all, not an
            // entry of 0.
            Assert.False(result.fileCats.ContainsKey(Filecategories.downloads));
        }

        [Fact]
        public void TheCategorySizeKeepsTheFractionOfAMegabyte()
        {
            var category = new CleaningCategoryResult(CleaningCategory.Temp);
            category.AddFileState(new FileState(null, null, "a.tmp", 3 * 1024 * 1024 + 512 * 1024));
            category.AddFileState(new FileState(null, null, "b.tmp", 256 * 1024));

            category.CalculateSize();

            // 3 MB + 512 KB is 3.5 MB, and 256 KB adds 0.25 MB, giving 3.75 with no rounding to
            // whole megabytes.
            Assert.Equal(3.75, category.SizeInMB);
        }

        [Fact]
        public void TheSizeOfDeletedAndDeleteFailedFilesCountsBoth()
        {
            var results = new WgoResults();
            results.Add(ResultFunctions.SUCCESS_GROUP_NAME, new FileState(null, null, "a.tmp", 100));
            results.Add(ResultFunctions.DELETE_FAIL_GROUP_NAME, new FileState(null, null, "b.tmp", 50));
            results.Add(ResultFunctions.DELETE_GROUP_NAME, new FileState(null, null, "c.tmp", 7));

            // Success 100 plus delete-failed 50 gives 150; the 7 in the plain delete group is not
            // counted.
            Assert.Equal(150, ResultFunctions.GetSizeOfDeletedAndDeleteFailedFiles(null, results));
        }
    }
}
