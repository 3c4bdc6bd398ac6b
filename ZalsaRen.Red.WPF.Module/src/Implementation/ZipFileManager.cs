/*
 * Extracts and builds zip archives, resolving every path against the application root from the
 * injected IDirectory. DepressFile walks an archive on disk, creating folders for directory
 * entries and writing file entries. Each entry is resolved through GetEntryPath, which rejects any
 * entry that would land outside the target folder. UnZipAsync works in memory and returns only the
 * first entry's bytes. CreateZipFile packs the top-level files of one folder into a flat archive.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using ZalsaRen.Red.Common;
using ZalsaRen.Red.Common.Interface;

namespace ZalsaRen.Red.WPF.Module.Implementation
{
    public class ZipFileManager : IPackageFile
    {
        /// <summary>
        /// Only GetAppRootPath is used here; it sets the base for every relative path in this
        /// class.
        /// </summary>
        private IDirectory directory;

        public ZipFileManager(IDirectory directory)
        {
            this.directory = directory;
        }

        /// <summary>
        /// DeCompress the zip file.
        /// </summary>
        /// <param name="sourceFileName">The source file name.</param>
        /// <param name="targetPath">Indicates the target relative file path.</param>
        public void DepressFile(string sourceFileName, string targetPath,
            CancellationToken cancelToken)
        {
            // Path.Combine returns the second argument unchanged when it is rooted. An absolute
            // sourceFileName or targetPath therefore bypasses the app root.
            var sourcePath = Path.Combine(directory.GetAppRootPath(), sourceFileName);

            var target = Path.Combine(directory.GetAppRootPath(), targetPath);
            using (FileStream zipToOpen = File.OpenRead(sourcePath))
            {
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
                {
                    // Entries are handled in archive order. A file that appears before its
                    // directory entry still extracts, because ExtractFile creates the parent
                    // folders.
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Cancellation is checked once per entry, so a large entry finishes before
                        // the throw. Files already written stay on disk.
                        cancelToken.ThrowIfCancellationRequested();
                        // An empty Name means the entry path ends in a separator, as in "images/",
                        // so the entry is a directory.
                        if (entry.Name != "")
                            ExtractFile(target, entry);
                        else
                            CreateRecursiveFolder(target, entry);

                    }
                }
            }
        }

        private void CreateRecursiveFolder(string destinationFolder, ZipArchiveEntry entry)
        {
            string fullPath = GetEntryPath(destinationFolder, entry);
            Directory.CreateDirectory(fullPath);
        }

        /// <summary>
        /// Turns an entry into an absolute path and throws if that path falls outside
        /// destinationFolder.
        /// </summary>
        private static string GetEntryPath(string destinationFolder, ZipArchiveEntry entry)
        {
            string basePath = Path.GetFullPath(destinationFolder);
            // The trailing separator makes the prefix test exact. Without it, a base of C:\out
            // would also accept C:\outside\a.txt.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            // Zip names use '/', so they are switched to '\\' before combining. GetFullPath then
            // collapses ".." segments, so "../a.txt" under C:\out\ resolves to C:\a.txt.
            string fullPath = Path.GetFullPath(Path.Combine(basePath, entry.FullName.Replace("/", @"\")));
            // The comparison ignores case, as Windows paths do. The "../a.txt" example fails here
            // and throws IOException, which stops extraction of any later entries.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Archive entry is outside the target directory: " + entry.FullName);

            return fullPath;
        }

        private void ExtractFile(string destinationFolder, ZipArchiveEntry entry)
        {
            using (Stream unZipFileStream = entry.Open())
            {
                // The path has already passed the containment check in GetEntryPath, so the write
                // stays under the target folder.
                string filePath = GetEntryPath(destinationFolder, entry);

                // Existing files are overwritten; the parent folder is made first, as an archive
                // need not hold directory entries and the target folder may not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (Stream fileStream = File.Create(filePath))
                {
                    unZipFileStream.CopyTo(fileStream);
                }
            }
        }

        /// <summary>
        /// Reads the first entry of an in-memory archive into a byte array and ignores any other
        /// entries. An archive with no entries yields an empty array. Each async call is waited on,
        /// so despite its name the method blocks its caller.
        /// </summary>
        public byte[] UnZipAsync(byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            using (var archive = new ZipArchive(stream))
            using (var outputStream = new MemoryStream())
            {
                byte[] buffer = new byte[4096];
                if (archive.Entries.Count > 0)
                {
                    var entry = archive.Entries[0];
                    using (var entryStream = entry.Open())
                    {
                        int numBytesRead;
                        // The loop ends when a read returns 0. A 10,000-byte entry typically takes
                        // reads of 4096, 4096 and 1808 bytes, then 0.
                        while ((numBytesRead = entryStream.ReadAsync(buffer, 0, buffer.Length).Result) > 0)
                        {
                            entryStream.FlushAsync().Wait();
                            outputStream.WriteAsync(buffer, 0, numBytesRead).Wait();
                            outputStream.FlushAsync().Wait();
                        }
                    }
                }
                // ToArray copies everything written to the stream, whatever its current position.
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Adds only the files directly inside the source folder, under their bare file names, so
        /// subfolders are left out. An existing file at the zip path is truncated by File.Create.
        /// </summary>
        public void CreateZipFile(string sourceDirectoryName, string zipFileName)
        {
            var sourcePath = Path.Combine(directory.GetAppRootPath(), sourceDirectoryName);
            var zipPath = Path.Combine(directory.GetAppRootPath(), zipFileName);

            using (FileStream fileStream = File.Create(zipPath))
            {
                using (ZipArchive archive = new ZipArchive(fileStream, ZipArchiveMode.Create))
                {
                    var files = Directory.GetFiles(sourcePath);
                    foreach (var file in files)
                    {
                        FileInfo fileInfo = new FileInfo(file);
                        var entryName = fileInfo.Name;
                        // CreateEntry uses the default compression level, and each entry's content
                        // is streamed from its file.
                        var entry = archive.CreateEntry(entryName);
                        using (var entryStream = fileInfo.OpenRead())
                        using (var stream = entry.Open())
                            entryStream.CopyTo(stream);
                    }
                }
            }
        }

    }
}
