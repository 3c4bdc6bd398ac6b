using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using ZalsaRen.Red.Common;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalsaRen.Red.Tests
{
    /// <summary>
    /// Points IoCContainer's IDirectory at a fresh temp folder and runs GlobalAccess.Init() on it.
    /// Usage: <c>var dir = TestDatabase.Create();</c> then <c>dir.Reopen()</c> to init again on the same folder.
    /// </summary>
    internal class TestDatabase : IDirectory
    {
        private TestDatabase(string root)
        {
            Root = root;
        }

        /// <summary>The temp folder used as the app root.</summary>
        public string Root { get; }

        /// <summary>Registers a fresh temp folder as the app root and initialises the database there.</summary>
        public static TestDatabase Create()
        {
            var dir = new TestDatabase(Path.Combine(Path.GetTempPath(), "zrr-tests", Guid.NewGuid().ToString("N")));
            Directory.CreateDirectory(dir.Root);
            dir.Reopen();
            return dir;
        }

        /// <summary>Registers this folder again and runs GlobalAccess.Init() on it.</summary>
        public void Reopen()
        {
            IoCContainer.Instance.RegisterInstance<IDirectory>(this);
            GlobalAccess.Instance.Init().Wait();
        }

        public string GetAppRootPath() => Root;
        public string GetAppExternalRootPath() => Root;
        public bool CreateDirectory(string path) => Directory.CreateDirectory(Full(path)).Exists;
        public bool InternalFileExists(string fileName) => File.Exists(Full(fileName));
        public bool FileExists(string fileName) => File.Exists(Full(fileName));
        /// <summary>Called with the path each time DirectoryExists is asked, before it answers; a test can pause there.</summary>
        public Action<string> OnDirectoryExists { get; set; }
        public bool DirectoryExists(string pathName)
        {
            OnDirectoryExists?.Invoke(pathName);
            return Directory.Exists(Full(pathName));
        }
        public Task SaveFileToInternal(string fileName, byte[] buffer)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(fileName)));
            return File.WriteAllBytesAsync(Full(fileName), buffer);
        }
        public void DeleteFile(string fileName) => File.Delete(Full(fileName));
        public void DeleteDirectory(string pathName) => Directory.Delete(Full(pathName), true);
        public Task<Stream> OpenFile(string fileName, FileModeEnum fileMode = FileModeEnum.Create)
        {
            var mode = fileMode == FileModeEnum.Read ? FileMode.Open : fileMode == FileModeEnum.Append ? FileMode.Append : FileMode.Create;
            return Task.FromResult<Stream>(new FileStream(Full(fileName), mode));
        }
        public string[] GetFiles(string pathName) => Directory.GetFiles(Full(pathName));
        public string GetDirectorySeparator() => Path.DirectorySeparatorChar.ToString();

        private string Full(string path) => Path.Combine(Root, path);
    }
}
