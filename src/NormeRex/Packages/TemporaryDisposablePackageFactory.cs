/*
 * Builds sandbox packages for given paths by handing a new TemporaryDisposablePackage the file
 * operations, package manager, sandbox, file system and log this factory receives once at
 * construction, so every package it creates shares those same service instances.
 */
namespace NormeRex.Packages {
  using System;

  using NormeRex.PlugIns.IO;
  using NormeRex.PlugIns.Logging;
  using NormeRex.PlugIns.Packages;

  public
  class TemporaryDisposablePackageFactory : ISandboxPackageFactory {
    private readonly IProtectedFileOperations FileOperations;
    private readonly IAssayPackageManager PackageManager;
    private readonly ISandbox Sandbox;
    private readonly IFileSystem FileSystem;
    private readonly ILog Log;

    public
    TemporaryDisposablePackageFactory(IProtectedFileOperations fileOperations, IAssayPackageManager assayPackageManager, ISandbox sandbox, IFileSystem fileSystem, ILog log) {
      // Each dependency is checked here, so Create can pass the fields on without checks; any null
      // argument throws ArgumentNullException naming that parameter.
      this.FileOperations  = fileOperations  ?? throw new ArgumentNullException(nameof(fileOperations ));
      this.Log             = log             ?? throw new ArgumentNullException(nameof(log            ));

      this.PackageManager  = assayPackageManager    ?? throw new ArgumentNullException(nameof(assayPackageManager));

      this.Sandbox         = sandbox                ?? throw new ArgumentNullException(nameof(sandbox        ));
      this.FileSystem      = fileSystem             ?? throw new ArgumentNullException(nameof(fileSystem     ));
    }


    public
    ISandboxPackage Create(string originalPath) {
      // Each call builds a separate package with no caching, and originalPath is passed on as
      // given, without any null or format check here.
      return
        new TemporaryDisposablePackage(
          this.FileOperations , this.PackageManager, this.Sandbox, this.FileSystem, this.Log,
          originalPath
       );
    }
  }
}
