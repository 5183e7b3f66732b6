using System;
using System.Collections.Generic;
using System.IO;
using NormeRex.Packages;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using Xunit;

namespace NormeRex.Tests
{
    // Results package contents packed and unpacked by the package manager.
    public class AssayPackagesTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void PackedResultsFolderUnpacksWithItsFiles()
        {
            var folder = Path.Combine(_root, "content");
            Directory.CreateDirectory(Path.Combine(folder, "Results"));
            File.WriteAllText(Path.Combine(folder, "Results", "results.xml"), "<Results>42</Results>");
            var manager = new NormeRex.Packages.AssayPackageManager(new NoFileStorage(), new TempSandbox(Path.Combine(_root, "sandbox")), new TestLog());
            var packagePath = Path.Combine(_root, "run.assay-results");

            manager.Pack(folder, packagePath);
            using (var package = manager.UnPack(packagePath))
            {
                Assert.Equal("AssayResultsPackage", package.GetType().Name);
                Assert.Equal(packagePath, package.SourceFilePath);
                Assert.Equal("<Results>42</Results>", File.ReadAllText(Path.Combine(package.UnPackedFolder, "Results", "results.xml")));
            }
        }

        [Fact]
        public void EmptyFolderMakesNoPackageAndMissingFileUnpacksToNothing()
        {
            var log = new TestLog();
            var manager = new NormeRex.Packages.AssayPackageManager(new NoFileStorage(), new TempSandbox(Path.Combine(_root, "sandbox")), log);
            Directory.CreateDirectory(Path.Combine(_root, "empty"));
            var packagePath = Path.Combine(_root, "none.assay-protocol");

            manager.Pack(Path.Combine(_root, "empty"), packagePath);

            Assert.False(File.Exists(packagePath));
            Assert.Null(manager.UnPack(packagePath));
            Assert.Contains(log.Lines, l => l.StartsWith("Unable to unpack"));
        }

        private sealed class TempSandbox : ISandbox
        {
            public TempSandbox(string root) { Root = root; Directory.CreateDirectory(root); }
            public string Root { get; }
            public string Path => Root;
            public string Name => System.IO.Path.GetFileName(Root);
            public ISandbox CreateNested(string name = null) => new TempSandbox(System.IO.Path.Combine(Root, name ?? Guid.NewGuid().ToString("N")));
            public string GeneratePath(string fileExtension, string subDirectory = null) => System.IO.Path.Combine(Root, Guid.NewGuid().ToString("N") + fileExtension);
            public bool Exists() => Directory.Exists(Root);
            public void Create() => Directory.CreateDirectory(Root);
            public void Delete(bool recursive) => Directory.Delete(Root, recursive);
            public void Dispose() { }
            public IEnumerable<IFolder> EnumerateFolders() => throw new NotSupportedException();
            public IReadOnlyList<IFile> GetFiles(string pattern = "*", bool recursive = false) => throw new NotSupportedException();
            public IEnumerable<IFile> EnumerateFiles(string pattern = "*", bool recursive = false) => throw new NotSupportedException();
            public IFolder GetSubFolder(string folderName) => throw new NotSupportedException();
            public IFile GetFile(string fileName) => throw new NotSupportedException();
            public IFile GetUniqueFile(string fileNameCore, string ext, bool allowNonIndexed = false) => throw new NotSupportedException();
        }

        private sealed class NoFileStorage : IFileStorage
        {
            public bool FileExists(string path) => File.Exists(path);
            public bool IsReadOnly(string path) => false;
            public string ReadAllText(string path) => File.ReadAllText(path);
            public bool TryMakeReadOnly(string path) => false;
            public bool TryMakeWriteable(string path) => true;
            public void DeleteFile(string path) => File.Delete(path);
            public void DeleteFolder(string path) => Directory.Delete(path, true);
            public void CreateFolder(string path, bool overwrite = false) => Directory.CreateDirectory(path);
        }

        private sealed class TestLog : ILog
        {
            public readonly List<string> Lines = new List<string>();
            public void SetApplicationName(string applicationName = null) { }
            public void Trace(string message, Exception exception = null) => Lines.Add(message);
            public void Debug(string message, Exception exception = null) => Lines.Add(message);
            public void Info(string message, Exception exception = null) => Lines.Add(message);
            public void Warn(string message, Exception exception = null) => Lines.Add(message);
            public void Error(string message, Exception exception = null) => Lines.Add(message);
            public void Fatal(string message, Exception exception = null) => Lines.Add(message);
        }
    }
}
