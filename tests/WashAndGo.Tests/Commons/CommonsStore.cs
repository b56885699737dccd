using System;
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;

namespace WashAndGo.Tests.Commons
{
    // An application of its own under the local application data, removed with everything in it.
    public sealed class CommonsStore : IDisposable
    {
        public AppInformation App { get; } = new AppInformation { CompanyName = "WashAndGo.Tests", AppName = Guid.NewGuid().ToString("N") };

        public string Folder => ApplicationPathHelper.GetApplicationLocalAppDataPath(App);

        public void Dispose()
        {
            var folder = Folder;
            Directory.Delete(folder, true);
            var company = Path.GetDirectoryName(folder);
            if (Directory.GetFileSystemEntries(company).Length == 0)
                Directory.Delete(company);
        }
    }
}
