using System.IO;
using System.Threading.Tasks;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common
{
    /// <summary>
    /// The app's storage folder. Every path argument is relative to the app root.
    /// </summary>
    public interface IDirectory
    {
        /// <summary>The absolute app root folder, created if missing.</summary>
        string GetAppRootPath();

        /// <summary>The absolute folder for files shown outside the app.</summary>
        string GetAppExternalRootPath();

        /// <summary>Creates a folder; true when it was created.</summary>
        bool CreateDirectory(string path);

        /// <summary>Whether a file exists under the app root.</summary>
        bool InternalFileExists(string fileName);

        /// <summary>Whether a file exists.</summary>
        bool FileExists(string fileName);

        /// <summary>Whether a folder exists.</summary>
        bool DirectoryExists(string pathName);

        /// <summary>Writes a file under the app root.</summary>
        Task SaveFileToInternal(string fileName, byte[] buffer);

        /// <summary>Deletes a file.</summary>
        void DeleteFile(string fileName);

        /// <summary>Deletes a folder and its content.</summary>
        void DeleteDirectory(string pathName);

        /// <summary>Opens a file in the given mode.</summary>
        Task<Stream> OpenFile(string fileName, FileModeEnum fileMode = FileModeEnum.Create);

        /// <summary>The files of a folder.</summary>
        string[] GetFiles(string pathName);

        /// <summary>The path separator.</summary>
        string GetDirectorySeparator();
    }
}
