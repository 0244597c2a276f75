// Stand-in for SevenZipSharp's SevenZip.SevenZipExtractor, which NuGet does not serve here:
// only the members that func.DeCompressor calls. SharpCompress reads and unpacks the archive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace SevenZip
{
    /// <summary>
    /// In this stub it is a class holding only a file name and an index, unlike SevenZipSharp,
    /// where ArchiveFileInfo is a struct that also carries entry details such as size and
    /// timestamps.
    /// </summary>
    public class ArchiveFileInfo
    {
        public string FileName { get; set; }
        public int Index { get; set; }
    }

    public class SevenZipExtractor : IDisposable
    {
        private readonly IArchive archive;
        private readonly List<IArchiveEntry> entries;

        public SevenZipExtractor(string archiveFullName)
        {
            archive = ArchiveFactory.Open(archiveFullName);
            entries = archive.Entries.ToList();
            ArchiveFileData = entries.Select((entry, i) => new ArchiveFileInfo { FileName = entry.Key, Index = i }).ToList();
        }

        public List<ArchiveFileInfo> ArchiveFileData { get; private set; }

        public void ExtractFiles(string directory, params int[] indexes)
        {
            Directory.CreateDirectory(directory);
            foreach (int i in indexes)
                entries[i].WriteToDirectory(directory, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
