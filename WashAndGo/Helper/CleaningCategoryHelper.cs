using System.Windows;
using System.Windows.Media;
using WashAndGo.Api.Results.ResultTree;

namespace WashAndGo.Helper
{
    /// <summary>
    /// What the cleaning's category views show for a category: whether its items are deleted or
    /// changed, its glyph and its colour.
    /// </summary>
    public static class CleaningCategoryHelper
    {
        /// <summary>
        /// Registry entries and office metadata are changed; the items of every other category
        /// are deleted.
        /// </summary>
        public static bool IsDeletionCategory(CleaningCategory category)
        {
            switch (category)
            {
                case CleaningCategory.Registry:
                case CleaningCategory.RepairRegistry:
                case CleaningCategory.OfficeMeta:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The glyph resource "&lt;category&gt;Glyph", e.g. "TempGlyph"; null while the resources lack it.
        /// </summary>
        public static object GetCleaningCategoryGlyph(CleaningCategory category)
        {
            return Application.Current?.TryFindResource($"{category}Glyph");
        }

        /// <summary>
        /// The colour of the file category the cleaning result counts the category under.
        /// </summary>
        public static Brush GetCleaningCategoryBrush(CleaningCategory category)
        {
            return FileCategoryHelper.GetFileCategoryBrush(category.ToFilecategory());
        }
    }
}
