using System.Globalization;
using WashAndGo.Commons.Helpers;
using WashAndGo.Commons.Model.Enums;
using Xunit;

namespace WashAndGo.Tests.Commons
{
    public class DataSizeStringHelperTests
    {
        [Fact]
        public void TheUnitStepsUpAsInTheTrashSize()
        {
            // MB and MByte give the same text. 3072 MB steps up to "3 GB", as 3072 / 1024 = 3.
            Assert.Equal(TrashSizeHelper.GetStringForTrashSize(3072, DataSize.MByte), DataSizeStringHelper.GetStringForDataSize(3072, DataSize.MB));
            Assert.Equal("3 GB", DataSizeStringHelper.GetStringForDataSize(3072, DataSize.Megabyte));
            // Bytes do not step up here: 1024 B stays "1024 B".
            Assert.Equal("1024 B", DataSizeStringHelper.GetStringForDataSize(1024, DataSize.B));
        }

        [Fact]
        public void AFormatWritesTheNumberAndKeepsTheUnit()
        {
            // The format rounds only the number, so 512.4 becomes "512" and the unit is appended
            // after it.
            Assert.Equal("512 GB", DataSizeStringHelper.GetStringForDataSize(512.4, DataSize.Gigabyte, "{0:#0}"));
            Assert.Equal("2.5 GB", DataSizeStringHelper.GetStringForDataSize(2560, DataSize.MB, "{0:0.##}", CultureInfo.InvariantCulture));
            // The culture sets the decimal separator. 2560 MB is 2.5 GB in both cases.
            Assert.Equal("2,5 GB", DataSizeStringHelper.GetStringForDataSize(2560, DataSize.MB, "{0:0.##}", CultureInfo.GetCultureInfo("de-DE")));
        }
    }
}
