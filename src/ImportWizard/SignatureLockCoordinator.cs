using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using NormeRex.PlugIns.Signatures;
using static System.IO.Path;

namespace ImportWizard;

/// <summary>
/// Coordinates electronic signing of protocol and results packages and the related lock notifications.
/// </summary>
internal partial class SignatureLockCoordinator
{
	private readonly PackageContent package;
	private readonly IElectronicSignatures electronicSignatures;
	private readonly IProtectedFileOperations fileOperations;
	private readonly IFileStorage fileStorage;
	private readonly ISandboxPackageFactory packageFactory;
	private readonly ISaamProvider saamProvider;
	private readonly INotificationService popupNotificationService;
	private readonly NormeRex.PlugIns.Desktop.IMessageBoxManager messageBoxManager;
	private readonly ILog log;

	/// <summary>
	/// Initializes a new instance of the <see cref="SignatureLockCoordinator"/> class.
	/// </summary>
	/// <param name="package">The package</param>
	/// <param name="electronicSignatures">Electronic signatures service</param>
	/// <param name="fileOperations">File operations service</param>
	/// <param name="fileStorage">File storage service</param>
	/// <param name="packageFactory">Package factory</param>
	/// <param name="saamProvider">SAAM provider</param>
	/// <param name="popupNotificationService">POPUP notification service</param>
	/// <param name="messageBoxManager">Message box manager</param>
	/// <param name="log">Logging service</param>
	public SignatureLockCoordinator
	(
		PackageContent package,
		IElectronicSignatures electronicSignatures,
		IProtectedFileOperations fileOperations,
		IFileStorage fileStorage,
		ISandboxPackageFactory packageFactory,
		ISaamProvider saamProvider,
		INotificationService popupNotificationService,
		NormeRex.PlugIns.Desktop.IMessageBoxManager messageBoxManager,
		ILog log
	)
	{
		this.package = package ?? throw new ArgumentNullException(nameof(package));
		this.electronicSignatures = electronicSignatures ?? throw new ArgumentNullException(nameof(electronicSignatures));
		this.fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
		this.fileStorage = fileStorage ?? throw new ArgumentNullException(nameof(fileStorage));
		this.packageFactory = packageFactory ?? throw new ArgumentNullException(nameof(packageFactory));
		this.saamProvider = saamProvider ?? throw new ArgumentNullException(nameof(saamProvider));
		this.popupNotificationService = popupNotificationService ?? throw new ArgumentNullException(nameof(popupNotificationService));
		this.messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
		this.log = log ?? throw new ArgumentNullException(nameof(log));
	}

	/// <summary>
	/// Gets the package.
	/// </summary>
	private PackageContent Package => package;

	/// <summary>
	/// Gets the electronic signatures service.
	/// </summary>
	private IElectronicSignatures ElectronicSignatures => electronicSignatures;

	/// <summary>
	/// Gets the file operations service.
	/// </summary>
	private IProtectedFileOperations FileOperations => fileOperations;

	/// <summary>
	/// Gets the file storage service.
	/// </summary>
	private IFileStorage FileStorage => fileStorage;

	/// <summary>
	/// Gets the package factory.
	/// </summary>
	private ISandboxPackageFactory PackageFactory => packageFactory;

	/// <summary>
	/// Gets the SAAM provider.
	/// </summary>
	private ISaamProvider SaamProvider => saamProvider;

	/// <summary>
	/// Gets the POPUP notification service.
	/// </summary>
	private INotificationService PopupNotificationService => popupNotificationService;

	/// <summary>
	/// Gets the message box manager.
	/// </summary>
	private NormeRex.PlugIns.Desktop.IMessageBoxManager MessageBoxManager => messageBoxManager;

	/// <summary>
	/// Gets the logging service.
	/// </summary>
	private ILog Log => log;

	/// <summary>
	/// Gets the results file path.
	/// </summary>
	private string ResultsFilePath => Package.GetResultsFilePath(true);

	/// <summary>
	/// Results file path or protocol file path.
	/// </summary>
	private string PackagePath = null!;

	/// <summary>
	/// Whether the package is a protocol.
	/// </summary>
	private bool IsProtocol;

	/// <summary>
	/// Gets the package type name.
	/// </summary>
	private string PackageTypeName => IsProtocol ? "Protocol" : "Results";

	/// <summary>
	/// Gets the key of the notification associated with the package type.
	/// </summary>
	private NotificationKind NotificationKey => IsProtocol ? KnownNotifications.ProtocolReadonly : KnownNotifications.ResultsReadonly;

	/// <summary>
	/// The file name of the package.
	/// </summary>
	private string PackageName = null!;

	/// <summary>
	/// Signatures file path.
	/// </summary>
	private string SignaturesFilePath = null!;

	/// <summary>
	/// Whether signing targets the protocol package only, rather than also copying the protocol signatures into the results package.
	/// </summary>
	private bool IsInProtocolMode;

	/// <summary>
	/// Signs the protocol package.
	/// </summary>
	/// <param name="isProtocol">Whether only the protocol package is signed</param>
	public void SetProtocolMode(bool isProtocol)
	{
		// The flag must be set before the save starts, because tryCopySignatureFiles reads it to
		// decide whether protocol signatures also go into the results package.
		IsInProtocolMode = isProtocol;
		handleProtocolFile();
		OnSaveRequested();
	}

	/// <summary>
	/// Signs the results package.
	/// </summary>
	public void SetResultsMode()
	{
		// IsInProtocolMode is left as it was, which is harmless because the results branch of
		// tryCopySignatureFiles never reads it.
		handleSaveResultsFile();
		OnSaveRequested();
	}

	/// <summary>
	/// Update the necessary info for saving the protocol file.
	/// </summary>
	private void handleProtocolFile()
	{
		// PackagePath, IsProtocol, SignaturesFilePath and PackageName are reset together on every
		// save, so a save always works on the targets of the mode chosen last.
		PackagePath = Package.OriginalProtocolPath;
		IsProtocol = true;
		SignaturesFilePath = Package.GetProtocolSignaturesPath();
		updateNamingInfo();
	}

	/// <summary>
	/// Update the necessary info for saving the results file.
	/// </summary>
	private void handleSaveResultsFile()
	{
		// The results path comes from Package.GetResultsFilePath(true) and is read again each time
		// it is used, not cached here.
		PackagePath = ResultsFilePath;
		IsProtocol = false;
		SignaturesFilePath = Package.GetResultsSignaturesPath();
		updateNamingInfo();
	}

	/// <summary>
	/// Update package naming info.
	/// </summary>
	private void updateNamingInfo()
	{
		// The name is only the file-name part of PackagePath and is used in every notice and
		// message box for this save.
		PackageName = GetFileName(PackagePath);
	}

	/// <summary>
	/// Displays the sign dialog and writes the signatures to the package.
	/// </summary>
	private void OnSaveRequested()
	{
		ISignatureReport report = displaySignDialog();
		// Nothing is unlocked, copied or locked unless the dialog reports both a signature and a
		// request to save.
		if (!report.IsSigned || !report.ShouldSaveDocument)
		{
			return;
		}

		if (report.ShouldUnlockDocument)
		{
			// Unlocking comes before the read-only check so that a file the user chose to unlock
			// can pass that check and be written.
			unlockTargetFile();
		}

		// A read-only target stops the save after the message box, so neither the signature copy
		// nor the lock notice happens.
		if (!tryValidateProtocol())
		{
			return;
		}

		// The result is ignored, so the lock notice still follows a failed copy; the failure has
		// already been reported to the user.
		tryCopySignatureFiles();

		if (report.ShouldLockDocument)
		{
			lockTargetFile();
		}
	}

	/// <summary>
	/// Displays the electronic signatures dialog for signing a package.
	/// </summary>
	/// <returns>Signature report</returns>
	private ISignatureReport displaySignDialog()
	{
		// The read-only state is read just before the dialog opens, so the dialog reflects the
		// file as it is now.
		return ElectronicSignatures.DisplaySignDialog(SignaturesFilePath, IsProtocol, true, isReadOnly(PackagePath));
	}

	/// <summary>
	/// Display a message about the unlocked file.
	/// </summary>
	private void unlockTargetFile()
	{
		// A missing file gets no unlock notice.
		if (!fileStorage.FileExists(PackagePath))
		{
			return;
		}

		// Remove notification since we're saving the package again
		// Remove should be before Show as Show with the same key is asynchronous and no guarantee which thread is going to execute first
		SaamProvider.Remove(NotificationKey);
		// The unlock notice is informational; the lock notice is a warning, and the two are shown
		// with different flags.
		SaamProvider.Display(NotificationKey, NormeRex.PlugIns.Saam.SaamMessageType.Information, true, false, $"The {PackageName} file is unlocked for editing.");
	}

	/// <summary>
	/// Display a message about the locked file.
	/// </summary>
	private void lockTargetFile()
	{
		// No lock notice is shown unless the locked file exists.
		if (!fileStorage.FileExists(PackagePath) || !fileStorage.IsReadOnly(PackagePath))
		{
			return;
		}

		// Remove notification since we're saving the package again
		// Remove should be before Show as Show with the same key is asynchronous and no guarantee which thread is going to execute first
		SaamProvider.Remove(NotificationKey);
		SaamProvider.Display(NotificationKey, NormeRex.PlugIns.Saam.SaamMessageType.Warning, false, false, $"The {PackageName} file is now read-only. Changes cannot be saved to this file.");
	}

	private bool tryValidateProtocol()
	{
		if (isReadOnly(PackagePath))
		{
			// Can't save to a read-only file
			MessageBoxResult messageBoxResult = MessageBoxManager.Show($"Changes cannot be saved to {PackageName} because the file is read-only.", $"{PackageTypeName} File is Readonly", MessageBoxButton.OK, MessageBoxImage.Hand, null, ActionArrayHolder.Value);
			return false;
		}

		return true;
	}

	private bool tryCopySignatureFiles()
	{
		if (!IsProtocol)
		{
			return tryCopySignatureFilesToResultsFile();
		}

		// In protocol mode only the protocol is written. Otherwise the same signatures are also
		// written to the protocol that the results file references, but only if the first write
		// succeeded.
		if (tryCopySignatureFilesToProtocolFile())
		{
			if (!IsInProtocolMode)
			{
				return tryCopyProtocolSignaturesToResultsFile();
			}

			return true;
		}

		return false;
	}

	private bool tryCopySignatureFilesToProtocolFile()
	{
		return writeSignaturesToPackage<IAssayPackageProtocol>(PackagePath);
	}

	private bool tryCopySignatureFilesToResultsFile()
	{
		return writeSignaturesToPackage<IAssayPackageResults>(ResultsFilePath);
	}

	private bool tryCopyProtocolSignaturesToResultsFile()
	{
		return writeSignaturesToPackage<IAssayPackageResults>(ResultsFilePath, writeSignaturesToResultsFile);
	}

	/// <summary>
	/// Writes signatures to a package from a specific set of protocol and results files.
	/// </summary>
	/// <typeparam name="TPackage">The type of the destination package</typeparam>
	/// <param name="packagePath">The destination package path</param>
	/// <returns><see langword="true"/> if it succeeds, otherwise <see langword="false"/></returns>
	private bool writeSignaturesToPackage<TPackage>(string packagePath) where TPackage : IAssayPackageWithSignatures
	{
		return writeSignaturesToPackage<TPackage>(packagePath, writeAndSave);
	}

	/// <summary>
	/// Writes signatures to a package from a specific set of protocol and results files.
	/// </summary>
	/// <typeparam name="TPackage">The type of the destination package</typeparam>
	/// <param name="packagePath">The destination package path</param>
	/// <param name="writeSignatures">The delegate used to write signatures</param>
	/// <returns><see langword="true"/> if it succeeds, otherwise <see langword="false"/></returns>
	private bool writeSignaturesToPackage<TPackage>(string packagePath, Func<TPackage, bool> writeSignatures) where TPackage : IAssayPackageWithSignatures
	{
		// Check if the given path is a valid package
		using ISandboxPackage? sandbox = PackageFactory.Create(packagePath);
		// The sandbox is disposed on every return path, including when the package has the wrong
		// type, which gives a "not recognized" message and false.
		if (sandbox.Package is not TPackage package)
		{
			// Package is not recognized
			notValid(packagePath);
			return false;
		}

		// Attempt to write the signatures to the package and save it
		bool success = writeSignatures(package) && sandbox.TrySave();
		notifySuccess(success, packagePath);
		return success;
	}

	private bool writeAndSave<TPackage>(TPackage package) where TPackage : IAssayPackageWithSignatures
	{
		try
		{
			// Any exception from the copy is logged and turned into false, so one failed write
			// never escapes to the UI.
			FileOperations.Copy(SignaturesFilePath, package.ElectronicSignaturesFilePath);
			return true;
		}
		catch (Exception exception)
		{
			Log.Error($"Failed to write {SignaturesFilePath} to [{typeof(TPackage).Name}]{package.ElectronicSignaturesFilePath}.", exception);
			return false;
		}
	}

	private void notifySuccess(bool wasSaved, string path)
	{
		if (wasSaved)
		{
			PopupNotificationService.Show($"Signatures saved to {path}.", "Signatures Saved", NotificationType.Information, NotificationOptionsHolder.DefaultNotificationOptions);
		}
		else
		{
			MessageBoxManager.Show($"Failed to save signatures to {path}.", "Results not Saved", MessageBoxButton.OK, MessageBoxImage.Hand, null, ActionArrayHolder.Value);
		}
	}

	private void notValid(string path)
	{
		MessageBoxResult messageBoxResult = MessageBoxManager.Show($"The package {path} is not recognized.", $"{PackageTypeName} not Saved", MessageBoxButton.OK, MessageBoxImage.Hand, null, ActionArrayHolder.Value);
	}

	private bool isReadOnly(string path) => FileOperations.IsReadOnly(path);

	private bool fileExists(string path) => FileOperations.FileExists(path);

	private bool lockedFileExists(string path) => fileExists(path) && isReadOnly(path);

	private bool writeSignaturesToResultsFile(IAssayPackageResults results)
	{
		// The protocol is located through the results file's latest entry, not through
		// PackagePath. The results package itself is then saved by the caller.
		string path = results.Latest.AssayProtocolFilePath;
		using ISandboxPackage protocol = PackageFactory.Create(path);
		if (protocol.Package is not IAssayPackageProtocol package)
		{
			return false;
		}

		// If the referenced path is not a protocol package, false is returned with no message, and
		// the caller shows only the generic failure.
		return writeAndSave<IAssayPackageProtocol>(package) && protocol.TrySave();
	}
}
