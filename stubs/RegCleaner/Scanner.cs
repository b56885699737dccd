// Stand-in for the maker's RegCleaner library: the older scanner form, a full RegScanner scan seen as one list of keys per type.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RegCleaner.Enums;

namespace RegCleaner
{
    public class Scanner
    {
        private readonly RegScanner _regScanner = new RegScanner(null, null);

        public long BadRegistryKeysCount => _regScanner.BadRegistryKeysCount;

        public IEnumerable<(RegScannerTypes Type, HashSet<BadRegistryKey> BadKeys)> Scans => _regScanner.Scans;

        public Task ScanAllAsync() => _regScanner.ScanAllAsync((RegScannerTypes)(-1), CancellationToken.None);
    }
}
