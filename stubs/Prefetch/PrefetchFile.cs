// Stand-in for a Windows prefetch file reader (not served here): reads the header, the run times, the run count and
// the file names of a prefetch (.pf) file of the versions 17, 23, 26 and 30. Compressed files (Windows 10 and later)
// are unpacked by Windows itself (ntdll); where Windows is not there, opening one fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Prefetch
{
    public static class PrefetchFile
    {
        private const uint CompressedSignature = 0x044D414D; // "MAM\x04"
        private const uint Signature = 0x41434353; // "SCCA"
        private const ushort CompressionFormatXpressHuff = 4;

        public static IPrefetch Open(string file)
        {
            var data = File.ReadAllBytes(file);
            if (BitConverter.ToUInt32(data, 0) == CompressedSignature)
            {
                data = Decompress(data);
            }
            if (BitConverter.ToUInt32(data, 4) != Signature)
            {
                throw new InvalidDataException($"{file} is not a prefetch file");
            }

            var version = BitConverter.ToInt32(data, 0);
            int lastRunOffset, lastRunCount, runCountOffset;
            switch (version)
            {
                case 17:
                    lastRunOffset = 120; lastRunCount = 1; runCountOffset = 144;
                    break;
                case 23:
                    lastRunOffset = 128; lastRunCount = 1; runCountOffset = 152;
                    break;
                case 26:
                    lastRunOffset = 128; lastRunCount = 8; runCountOffset = 208;
                    break;
                case 30:
                    // Two layouts of version 30: the metrics array follows a shorter information block in the second.
                    lastRunOffset = 128; lastRunCount = 8; runCountOffset = BitConverter.ToInt32(data, 84) == 0x130 ? 208 : 200;
                    break;
                default:
                    throw new NotSupportedException($"{file}: prefetch version {version}");
            }

            var namesOffset = BitConverter.ToInt32(data, 100);
            var namesSize = BitConverter.ToInt32(data, 104);
            var names = Encoding.Unicode.GetString(data, namesOffset, namesSize);

            return new PrefetchRecord
            {
                SourceFilename = file,
                Filenames = names.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries).ToList(),
                LastRunTimes = Enumerable.Range(0, lastRunCount)
                    .Select(i => BitConverter.ToInt64(data, lastRunOffset + i * 8))
                    .Where(time => time > 0)
                    .Select(DateTimeOffset.FromFileTime)
                    .ToList(),
                RunCount = BitConverter.ToInt32(data, runCountOffset),
            };
        }

        private static byte[] Decompress(byte[] data)
        {
            var size = BitConverter.ToUInt32(data, 4);
            var compressed = data.Skip(8).ToArray();
            var result = new byte[size];
            RtlGetCompressionWorkSpaceSize(CompressionFormatXpressHuff, out var workspaceSize, out _);
            var workspace = new byte[workspaceSize];
            var status = RtlDecompressBufferEx(CompressionFormatXpressHuff, result, (uint)result.Length, compressed, (uint)compressed.Length, out _, workspace);
            if (status != 0)
            {
                throw new InvalidDataException($"Prefetch data could not be unpacked (status 0x{status:X8})");
            }
            return result;
        }

        [DllImport("ntdll.dll")]
        private static extern uint RtlGetCompressionWorkSpaceSize(ushort compressionFormat, out uint bufferWorkspaceSize, out uint fragmentWorkspaceSize);

        [DllImport("ntdll.dll")]
        private static extern uint RtlDecompressBufferEx(ushort compressionFormat, byte[] uncompressedBuffer, uint uncompressedBufferSize,
            byte[] compressedBuffer, uint compressedBufferSize, out uint finalUncompressedSize, byte[] workspace);

        private class PrefetchRecord : IPrefetch
        {
            public string SourceFilename { get; set; }
            public List<string> Filenames { get; set; }
            public List<DateTimeOffset> LastRunTimes { get; set; }
            public int RunCount { get; set; }
        }
    }
}
