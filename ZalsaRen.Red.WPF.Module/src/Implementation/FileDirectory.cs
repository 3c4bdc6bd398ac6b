using System;
using System.IO;
using System.Threading.Tasks;
using ZalsaRen.Red.Common;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.WPF.Module.Implementation
{
    /// <summary>
    /// Operate the app filses or app directories.
    /// </summary>
    public class FileDirectory : IDirectory
    {
        public string GetAppRootPath()
        {
            string appDir = "Telbeno Red 3.0";
#if DEBUG
            appDir = "Telbeno Red 3.0";
#endif

            string rootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appDir);
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }

            return rootPath;
        }

        public string GetAppExternalRootPath()
        {
            return GetAppRootPath();
        }

        public bool CreateDirectory(string path)
        {
            try
            {
                string directoryPath = Path.Combine(GetAppRootPath(), path);

                Directory.CreateDirectory(directoryPath);

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool InternalFileExists(string fileName)
        {
            string internalPath = Path.Combine(GetAppRootPath(), fileName);

            return File.Exists(internalPath);
        }

        public bool FileExists(string fileName)
        {
            return InternalFileExists(fileName);
        }

        public bool DirectoryExists(string pathName)
        {
            string internalPath = Path.Combine(GetAppRootPath(), pathName);

            return Directory.Exists(internalPath);
        }

        public async Task SaveFileToInternal(string fileName, byte[] buffer)
        {
            string internalPath = Path.Combine(GetAppRootPath(), fileName);
            using (FileStream fs = File.Create(internalPath))
            {
                await fs.WriteAsync(buffer, 0, buffer.Length);
                await fs.FlushAsync();
            }
        }

        public void DeleteFile(string fileName)
        {
            string internalPath = Path.Combine(GetAppRootPath(), fileName);
            File.Delete(internalPath);
        }

        public void DeleteDirectory(string pathName)
        {
            string internalPath = Path.Combine(GetAppRootPath(), pathName);
            Directory.Delete(internalPath, true);
        }

        public Task<Stream> OpenFile(string fileName, FileModeEnum fileMode = FileModeEnum.Create)
        {
            string internalPath = Path.Combine(GetAppRootPath(), fileName);

            Stream stream = null;
            switch (fileMode)
            {
                case FileModeEnum.Create:
                    stream = File.Create(internalPath);
                    break;
                case FileModeEnum.Read:
                    stream = File.OpenRead(internalPath);
                    break;
                case FileModeEnum.Append:
                    stream = File.Open(internalPath, FileMode.Append);
                    break;
                default:
                    break;
            }

            return Task.FromResult(stream);
        }

        public string[] GetFiles(string pathName)
        {
            string internalPath = Path.Combine(GetAppRootPath(), pathName);

            return Directory.GetFiles(internalPath);
        }

        public string GetDirectorySeparator()
        {
            return Path.DirectorySeparatorChar.ToString();
        }
    }
}
