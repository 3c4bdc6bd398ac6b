using System.Threading;

namespace ZalsaRen.Red.Common.Interface
{
    /// <summary>
    /// Zip packages. Paths are relative to the app root.
    /// </summary>
    public interface IPackageFile
    {
        /// <summary>Unpacks a zip file into a folder.</summary>
        void DepressFile(string sourceFileName, string targetPath, CancellationToken cancelToken);

        /// <summary>Unpacks the first entry of zip bytes.</summary>
        byte[] UnZipAsync(byte[] bytes);

        /// <summary>Zips the top-level files of a folder.</summary>
        void CreateZipFile(string sourceDirectoryName, string zipFileName);
    }
}
