/*
 * Formats a data size as text with a unit suffix. The recursive Refactor first divides the value
 * by 1024 and moves the DataSize to its next enum value until the value no longer exceeds 1024 or
 * GByte is reached. The resulting unit then picks a format that shows up to two decimals.
 */
using WashAndGo.Commons.Model.Enums;

namespace WashAndGo.Commons.Helpers
{
    public static class TrashSizeHelper
    {
        private const int _factor = 1024;

        public static string GetStringForTrashSize(double dataSize, DataSize size = DataSize.MByte)
        {
            (double doubleDataSize, DataSize dataSizeEnum) = Refactor(dataSize, size);

            // This suffix-less whole-number format is used only when the unit matches none of the
            // four cases below.
            string formatString = "{0:#0}";
            switch (dataSizeEnum)
            {
                case DataSize.Byte:
                    formatString = "{0:0.##} B";
                    break;

                case DataSize.KByte:
                    formatString = "{0:0.##} KB";
                    break;

                case DataSize.MByte:
                    formatString = "{0:0.##} MB";
                    break;

                case DataSize.GByte:
                    formatString = "{0:0.##} GB";
                    break;
            }

            return string.Format(formatString, doubleDataSize);
        }

        /// <summary>
        /// Example: (1536, KByte) gives one step to (1.5, MByte), shown as "1.5 MB". Starting at
        /// MByte, 5,000,000 stops at GByte as 4882.8125, shown as "4882.81 GB".
        /// </summary>
        internal static (double dataSize, DataSize size) Refactor(double dataSize, DataSize size)
        {
            // The strict comparison keeps exactly 1024 in its current unit, so (1024, KByte) stays
            // "1024 KB".
            if (size != DataSize.GByte && dataSize / _factor > 1)
            {
                DataSize newSize = size + 1;
                return Refactor(dataSize / _factor, newSize);
            }
            else
            {
                return (dataSize, size);
            }
        }
    }
}
