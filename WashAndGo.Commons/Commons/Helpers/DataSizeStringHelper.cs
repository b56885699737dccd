using System;
using WashAndGo.Commons.Model.Enums;

namespace WashAndGo.Commons.Helpers
{
    /// <summary>
    /// A data size as text with its unit. The unit steps up as TrashSizeHelper's does, so 2048 MB
    /// reads "2 GB".
    /// </summary>
    public static class DataSizeStringHelper
    {
        /// <summary>
        /// Without a format this is TrashSizeHelper's text. A format such as "{0:#0}" writes the
        /// number its own way, followed by the unit: 512.4 GB with "{0:#0}" gives "512 GB".
        /// </summary>
        public static string GetStringForDataSize(double dataSize, DataSize size, string format = null, IFormatProvider formatProvider = null)
        {
            if (format == null)
            {
                return TrashSizeHelper.GetStringForTrashSize(dataSize, size);
            }

            (double value, DataSize unit) = TrashSizeHelper.Refactor(dataSize, size);
            return string.Format(formatProvider, format, value) + " " + GetUnitString(unit);
        }

        private static string GetUnitString(DataSize unit)
        {
            switch (unit)
            {
                case DataSize.Byte:
                    return "B";
                case DataSize.KByte:
                    return "KB";
                case DataSize.MByte:
                    return "MB";
                default:
                    return "GB";
            }
        }
    }
}
