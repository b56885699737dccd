using System.Windows;
using System.Windows.Media;
using AbDefault;
using WashAndGo.Api.Results.ResultTree;
using WashAndGo.Model.Enums;

namespace WashAndGo.Helper
{
    /// <summary>
    /// Glyph, colour and name of a file category: the duplicate finder's kinds of files and the
    /// categories a cleaning result is split into.
    /// </summary>
    public static class FileCategoryHelper
    {
        /// <summary>
        /// The glyph resource "&lt;category&gt;Glyph", e.g. "ImagesGlyph"; null while the resources lack it.
        /// </summary>
        public static object GetFileCategoryGlyph(FileDuplicatesCategory category)
        {
            return Application.Current?.TryFindResource($"{category}Glyph");
        }

        /// <summary>
        /// The colours of the older result bar: temporary files red, downloads dark red, logs
        /// orange, registry green-blue, cache green, other blue.
        /// </summary>
        public static Brush GetFileCategoryBrush(Filecategories category)
        {
            switch (category)
            {
                case Filecategories.temp:
                    return CreateBrush("#F13C3F");
                case Filecategories.downloads:
                    return CreateBrush("#8A0000");
                case Filecategories.logs:
                    return CreateBrush("#FFA679");
                case Filecategories.registry:
                    return CreateBrush("#00FFAB");
                case Filecategories.cache:
                    return CreateBrush("#9FD245");
                case Filecategories.recycle:
                    return CreateBrush("#7A4DFF");
                case Filecategories.winUpdate:
                    return CreateBrush("#FFC400");
                default:
                    return CreateBrush("#0082FF");
            }
        }

        /// <summary>
        /// The text of the key "WashAndGo.FileCategory.&lt;category&gt;", e.g. "WashAndGo.FileCategory.temp".
        /// </summary>
        public static string GetFileCategoryTranslation(Filecategories category)
        {
            return AbstractApplication.Language.GetTranslation($"WashAndGo.FileCategory.{category}");
        }

        private static Brush CreateBrush(string color)
        {
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            brush.Freeze();
            return brush;
        }
    }
}
