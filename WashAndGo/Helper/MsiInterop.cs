using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace WashAndGo.Helper
{
    /// <summary>
    /// The products the Windows Installer (msi.dll) has installed.
    /// </summary>
    public static class MsiInterop
    {
        private const uint ErrorSuccess = 0;
        private const uint ErrorMoreData = 234;

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiEnumProducts(uint productIndex, StringBuilder productCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiGetProductInfo(string productCode, string property, StringBuilder value, ref uint valueLength);

        /// <summary>
        /// One entry per installed product. The uninstall command is msiexec's for the product
        /// code; InstallDate is null when the installer does not know it.
        /// </summary>
        public static List<MsiProductInfo> GetMsiProductInfos()
        {
            var products = new List<MsiProductInfo>();
            // 39 characters hold a braced product code GUID of 38 characters plus the terminating
            // zero. The buffer is reused for each index.
            var productCode = new StringBuilder(39);
            // Enumeration stops at the first result other than success, which covers both the end
            // of the list and any error. Indices must start at 0 and rise by one.
            for (uint index = 0; MsiEnumProducts(index, productCode) == ErrorSuccess; index++)
            {
                var code = productCode.ToString();
                var installDate = GetProductInfo(code, "InstallDate");
                products.Add(new MsiProductInfo
                {
                    ProductName = GetProductInfo(code, "InstalledProductName"),
                    InstallLocation = GetProductInfo(code, "InstallLocation"),
                    Publisher = GetProductInfo(code, "Publisher"),
                    UninstallString = "MsiExec.exe /X" + code,
                    InstallDate = DateTime.TryParseExact(installDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null
                });
            }
            return products;
        }

        /// <summary>
        /// Empty when the product lacks the property.
        /// </summary>
        private static string GetProductInfo(string productCode, string property)
        {
            // 256 characters are tried first. On ErrorMoreData the call is repeated once with the
            // size the installer reports.
            uint length = 256;
            var value = new StringBuilder((int)length);
            var result = MsiGetProductInfo(productCode, property, value, ref length);
            if (result == ErrorMoreData)
            {
                // The length returned leaves out the terminating zero.
                length++;
                value = new StringBuilder((int)length);
                result = MsiGetProductInfo(productCode, property, value, ref length);
            }
            return result == ErrorSuccess ? value.ToString() : string.Empty;
        }
    }

    public class MsiProductInfo
    {
        public string ProductName { get; set; }

        public string InstallLocation { get; set; }

        public string UninstallString { get; set; }

        public string Publisher { get; set; }

        public DateTime? InstallDate { get; set; }
    }
}
