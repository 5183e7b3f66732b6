/*
 * Records and evaluates electronic signatures kept in a separate signatures file beside a protocol
 * or results document. Signing goes through DisplaySignDialog. It filters the configured reasons
 * by the user's rights and the lock state, shows the dialog, and appends one or two entries. It
 * then recomputes a checksum over the whole entry array and writes the file back. Every read path
 * first calls ValidateSignatures, so a file whose checksum no longer matches its entries counts as
 * carrying no signatures. Locked, approved and authorship queries go through
 * GetDocumentStateViaReader, which picks the latest matching entry whose signer still counts, and
 * ResolveResultsAuthorshipPermission runs its prompts on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using App.Auditing;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Signatures;
using NormeRex.Security.Common;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using ActionType = NormeRex.Security.Data.Models.ActionType;

namespace NormeRex.Desktop.Signatures
{
	// ============================================= //
	//                ELECTRONIC SIGNATURES          //
	// --------------------------------------------- //
	//
	//     Check the following methods for a given
	//     electronic signatures-file:
	//
	//     * ElectronicSignaturesOperator.GetIsLocked()
	//     * ElectronicSignaturesOperator.GetIsApproved()
	//     * ElectronicSignaturesOperator.IsAuthor()
	//
	//     NOTATION: In the context of Electronic Signatures,
	//     the file is "locked" if the latest lock/unlock signature
	//     of a still valid signer is a lock signature. The file is
	//     "approved" if the latest approve/disapprove signature of a
	//     still valid signer is an approval signature.
	// ============================================= //
	public class ElectronicSignaturesOperator :
		IElectronicSignatures
	{
		/// <summary>
		/// Standard "u" pattern, the universal sortable form ending in Z, used to stamp each new
		/// entry with DateTime.UtcNow; the view dialog parses the same text back.
		/// </summary>
		private const string SignatureDateTimeFormat = "u";

		/// <summary>
		/// Queried through CanPerformOperation and used for every audit trail entry this class
		/// writes.
		/// </summary>
		private readonly IAuthorizedOperations authorizedOperations;
		/// <summary>
		/// Source of the on/off switch, the reason definitions, the per-reason signing rights and
		/// the rule that signers must remain enabled.
		/// </summary>
		private readonly ISignaturesSettings signaturesSettings;
		private readonly IAuthenticatedAccount authenticatedAccount;
		private readonly IMessageBoxManager messageBoxManager;
		private readonly INotificationService notificationService;
		private readonly ISandboxPackageFactory packageFactory;
		private readonly SignatureDialogFactory dialogFactory;
		private readonly ILog log;

		/// <summary>
		/// Each dependency is checked for null here, so the members below never test them again.
		/// </summary>
		public ElectronicSignaturesOperator(
			IAuthorizedOperations authorizedOperations,
			ISignaturesSettings signaturesSettings,
			IAuthenticatedAccount authenticatedAccount,
			IMessageBoxManager messageBoxManager,
			INotificationService notificationService,
			ISandboxPackageFactory packageFactory,
			SignatureDialogFactory dialogFactory,
			ILog log)
		{
			this.authorizedOperations = authorizedOperations ?? throw new ArgumentNullException(nameof(authorizedOperations));
			this.signaturesSettings = signaturesSettings ?? throw new ArgumentNullException(nameof(signaturesSettings));
			this.authenticatedAccount = authenticatedAccount ?? throw new ArgumentNullException(nameof(authenticatedAccount));
			this.messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));
			this.notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
			this.packageFactory = packageFactory ?? throw new ArgumentNullException(nameof(packageFactory));
			this.dialogFactory = dialogFactory ?? throw new ArgumentNullException(nameof(dialogFactory));
			this.log = log ?? throw new ArgumentNullException(nameof(log));
		}

		private IAuthorizedOperations AuthorizedOperations {
			get { return authorizedOperations; }
		}
		private ISignaturesSettings SignaturesSettings
		{
			get { return signaturesSettings; }
		}
		private IAuthenticatedAccount AuthenticatedAccount
		{
			get { return authenticatedAccount; }
		}
		private IMessageBoxManager MessageBoxManager
		{
			get { return messageBoxManager; }
		}
		private INotificationService NotificationService
		{
			get { return notificationService; }
		}
		private ISandboxPackageFactory PackageFactory
		{
			get { return packageFactory; }
		}
		private SignatureDialogFactory DialogFactory
		{
			get { return dialogFactory; }
		}
		private ILog Log
		{
			get { return log; }
		}

		#region Dialog Operations

		/// <summary>
		/// Signs without restricting the offered reasons by action type; the private overload does
		/// the work.
		/// </summary>
		public ISignatureReport DisplaySignDialog(string electronicSignaturesFilePath, bool isProtocol, bool isSaveOptionAvailable, bool isDocumentReadOnly)
		{
			return this.DisplaySignDialog(electronicSignaturesFilePath, isProtocol, isSaveOptionAvailable, isDocumentReadOnly, null);
		}

		/// <summary>
		/// Throws InvalidOperationException through ValidateRequirements when signatures are
		/// disabled, so callers must check UseElectronicSignatures first. Every refusal or
		/// cancellation returns an unsigned report and leaves the file untouched.
		/// </summary>
		private SignatureReport DisplaySignDialog(string electronicSignaturesFilePath, bool isProtocol, bool isSaveOptionAvailable, bool isDocumentReadOnly, ActionType[] forceActionTypes)
		{
			// check if configured to use signatures
			this.ValidateRequirements();

			// signatures whose checksum no longer matches them cannot be signed, else the new checksum would cover them
			if (this.ValidateSignatures(electronicSignaturesFilePath) == SignaturesState.Invalid)
			{
				// A missing file is NotSigned, not Invalid, so a first signature can still be
				// written.
				MessageBoxManager.Show("The electronic signatures file is invalid or damaged and cannot be signed. Contact your administrator for more information.", "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Hand);
				return SignatureReport.CreateUnsigned();
			}

			// Read before filtering because a locked file only offers reasons that also grant
			// Unlock.
			bool isLocked = this.GetIsLocked(electronicSignaturesFilePath);
			// Authorship is offered only for results, only when CanPerformOperation reports the
			// authorship-for-saving operation, and only when the user holds no counted authorship
			// signature on this file yet.
			bool canSignAuthorship = !isProtocol && this.AuthorizedOperations.CanPerformOperation(Operations.ResultsAuthorshipForSaving, false) && !this.IsAuthor(electronicSignaturesFilePath);

			var definitions = this.GetElectronicSignatureDefinitions();
			// Kept unfiltered so an authorship reason can still be picked later when the dialog's
			// list was narrowed.
			var allReasons = definitions?.Reason;

			// Example with forceActionTypes holding only TakeAuthorship: a reason granting
			// TakeAuthorship and Lock is dropped, a reason with a null action list is dropped
			// through ?? false, and a reason with an empty action list passes because All on an
			// empty sequence is true.
			var reasons = allReasons?.Where(reason => 
				this.SignaturesSettings.CanUserSignDocument(reason.Id, isProtocol) && 
				(!isLocked || reason.HasAction(ActionType.Unlock)) && 
				(null == forceActionTypes || (reason.Action?.All(a => forceActionTypes.Contains(a.Type)) ?? false))
				).ToList();

			// determine the current document display name
			var documentDisplayName = isProtocol ? "protocol" : "results";

			// check if there are any reasons available
			if (reasons is null || !reasons.Any())
				return this.DisplayCancelledOrFailedToSignMessage(documentDisplayName);

			// cannot sign a document requiring authorship if not authorized for authorship
			if (canSignAuthorship)
			{
				// Tests the same condition that First uses further down, so passing here means a
				// reason for the extra authorship signature exists.
				if(false == this.HasAction(ActionType.TakeAuthorship, false, false))
					return this.DisplayAuthorshipRequiredMessage();
			}

			// a read-only document that is not locked can only be signed by a user allowed to unlock it
			bool isReadOnlyUnlocked = isDocumentReadOnly && !isLocked;
			// When true, the report later asks for an unlock even if the chosen reason has no
			// Unlock action.
			if (isReadOnlyUnlocked)
			{
				// Called with isLocked false, so any signable reason granting Unlock for this
				// document type is enough.
				if (false == this.HasAction(ActionType.Unlock, isProtocol, false))
				{
					string message = $"The {documentDisplayName} file is read-only, and this account is not authorized to unlock {documentDisplayName} files. Contact your administrator for more information.";
					var messageBoxResult = messageBoxManager.Show(message, "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Hand);
					return SignatureReport.CreateUnsigned();
				}
			}

			// create and display the dialog
			var dialog = this.DialogFactory.CreateSignDialog();
			dialog.Configure(reasons, isSaveOptionAvailable, canSignAuthorship, isReadOnlyUnlocked, documentDisplayName);
			// ShowDialog returns a nullable bool; both false and null count as cancel.
			if (dialog.ShowDialog() != true)
				return SignatureReport.CreateUnsigned();

			// create a signature
			var signsXmlFile = File.Exists(electronicSignaturesFilePath) ? ModelSerializer.DeserializeFile<Signs>(electronicSignaturesFilePath, true) : new Signs();
			var reason = dialog.SignReason;
			var signature = this.CreateElectronicSignature(isProtocol, reason);
			// The new entry is appended after the existing ones; the readers treat array order as
			// time order, the last entry being the latest.
			signsXmlFile.Sign = (signsXmlFile.Sign != null) ? signsXmlFile.Sign.Union(new[] { signature }).ToArray() : new[] { signature };
			// Stays null unless a separate authorship entry is added below; it is then audited on
			// its own.
			Data.Xml.SignsSign authorshipSignature = null;

			// if authorship is requested and the document is saved, make sure to sign for authorship
			if (canSignAuthorship)
			{
				if (dialog.ShouldSaveDocument)
				{
					// If the chosen reason already grants authorship, one entry covers both and no
					// extra one is written.
					if (false == reason.HasAction(ActionType.TakeAuthorship))
					{
						// Picks the first definition, in configured order, that grants
						// TakeAuthorship and that the user may sign for results.
						var firstReasonSupportingAuthorship = allReasons.First(r => r.HasAction(ActionType.TakeAuthorship) && this.SignaturesSettings.CanUserSignDocument(r.Id, false));
						authorshipSignature = this.CreateElectronicSignature(false, firstReasonSupportingAuthorship);
						signsXmlFile.Sign = (signsXmlFile.Sign != null) ? signsXmlFile.Sign.Union(new[] { authorshipSignature }).ToArray() : new[] { authorshipSignature };
					}
				}
			}

			// calculate the checksum
			string checkSum = this.CalculateChecksum(signsXmlFile.Sign);
			// The checksum covers the complete array including both new entries.
			// ValidateSignatures recomputes it from the same serialised array, so any later change
			// to an entry or to their order makes the whole file Invalid.
			signsXmlFile.CheckSum = checkSum;

			// serialize and save the signatures
			bool saveSuccess = ModelSerializer.SerializeToFile(signsXmlFile, electronicSignaturesFilePath);

			// extract the actions for the reason
			bool isLockDocument = reason.Action?.Any(r => r.Type == ActionType.Lock) ?? false;
			// The read-only unlock case forces an unlock flag so the caller can make the document
			// writable.
			bool isUnlockDocument = isReadOnlyUnlocked || (reason.Action?.Any(r => r.Type == ActionType.Unlock) ?? false);

			// log the result of the signature
			AuthorizedOperations.AddAuditTrailEntryOperation($"Electronic Signature", signature.Description);
			// Each stored entry gets its own audit record, reusing the description written into
			// the file.
			if (authorshipSignature != null)
				AuthorizedOperations.AddAuditTrailEntryOperation($"Electronic Signature", authorshipSignature.Description);
			var signatureDisplayName = documentDisplayName.ToTitleCase();
			var notificationResult = NotificationService.Show($"The {documentDisplayName} file was electronically signed.", $"{signatureDisplayName} Signed", NotificationType.Success);

			// return a report that we signed successfully
			return SignatureReport.CreateSigned(dialog.ShouldSaveDocument, isLockDocument, isUnlockDocument);
		}

		private SignatureReport DisplayAuthorshipRequiredMessage()
		{
			var messageBoxResult = MessageBoxManager.Show("The results cannot be signed without an authorship signature and you do not have authorship signing rights.", "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Hand);
			return SignatureReport.CreateUnsigned();
		}

		/// <summary>
		/// Reached when no reason survives the filter. That covers missing definitions, missing
		/// rights, a locked file without a signable Unlock reason, and a forced action set no
		/// reason satisfies.
		/// </summary>
		private SignatureReport DisplayCancelledOrFailedToSignMessage(string signatureTypeName)
		{
			var messageBoxResult = MessageBoxManager.Show($"This account is not authorized to sign {signatureTypeName} files. Contact your administrator for more information.", "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Hand);
			return SignatureReport.CreateUnsigned();
		}

		/// <summary>
		/// Stamps the logged-in user and the current UTC time. When the reason's Name or Result is
		/// empty, the description falls back to its Id, so a reason with id R1 and no name gives
		/// "reason: R1".
		/// </summary>
		private Data.Xml.SignsSign CreateElectronicSignature(bool isProtocol, ElectronicSignatureDefinitionsReason signatureCause)
		{
			var signature = new SignsSign();
			signature.UserName = AuthenticatedAccount.LoggedInUserName;
			signature.UserId = AuthenticatedAccount.LoggedInUserId;
			signature.DateTime = DateTime.UtcNow.ToString(SignatureDateTimeFormat);
			signature.ReasonId = signatureCause.Id;
			signature.Description = $"{AuthenticatedAccount.LoggedInUserFullName} signed the {this.ToDocumentTypeName(isProtocol)} file; reason: {(!string.IsNullOrEmpty(signatureCause.Name) ? signatureCause.Name : signatureCause.Id)}; result: {(string.IsNullOrEmpty(signatureCause.Result) ? signatureCause.Id : signatureCause.Result)}";
			return signature;
		}

		/// <summary>
		/// Yields "assay-protocol" or "assay-results" by dropping the leading dot.
		/// </summary>
		private string ToDocumentTypeName(bool isProtocol)
		{
			string documentTypeID = isProtocol ? ".assay-protocol" : ".assay-results";
			return documentTypeID.TrimStart('.');
		}

		#endregion

		private void ValidateRequirements()
		{
			if (!SignaturesSettings.UseElectronicSignatures)
				throw new InvalidOperationException("Electronic signatures are currently disabled.");
		}

		/// <summary>
		/// Must serialise the array exactly as ValidateSignatures does, or freshly written files
		/// would fail validation.
		/// </summary>
		private string CalculateChecksum(Data.Xml.SignsSign[] signatures)
		{
			return HashOps.CreateStringHash(ModelSerializer.SerializeToString(signatures));
		}

		/// <summary>
		/// NotSigned when signatures are off or the file is missing. Invalid when deserialisation
		/// gives null or the stored checksum does not match the serialised entries. Valid
		/// otherwise.
		/// </summary>
		public SignaturesState ValidateSignatures(string electronicSignaturesFilePath)
		{
			if (!SignaturesSettings.UseElectronicSignatures)
				return SignaturesState.NotSigned;

			// If a results file doesn't exist, then there are currently no signatures
			if (!File.Exists(electronicSignaturesFilePath))
				return SignaturesState.NotSigned;

			var sign_xml = ModelSerializer.DeserializeFile<Signs>(electronicSignaturesFilePath, true);
			if (null == sign_xml)
				return SignaturesState.Invalid;

			// Check the hash of the signatures
			if (!HashOps.IsHashValid(ModelSerializer.SerializeToString(sign_xml.Sign), sign_xml.CheckSum))
				return SignaturesState.Invalid;

			return SignaturesState.Valid;
		}

		/// <summary>
		/// Every failure throws InvalidOperationException rather than returning a state. The
		/// checksum is not consulted, so a file ValidateSignatures calls Invalid can still be
		/// viewed.
		/// </summary>
		public void DisplayViewSignaturesDialog(string electronicSignaturesFilePath, bool isProtocol)
		{
			// check if configured to use signatures
			if (!SignaturesSettings.UseElectronicSignatures)
				throw new InvalidOperationException("Electronic signatures are currently disabled.");

			// If a results file doesn't exist, then there are no signatures
			if (!File.Exists(electronicSignaturesFilePath))
				throw new InvalidOperationException("Electronic signatures file is missing.");

			// If results file could not be be deserialized, no can view signatures
			var signs = ModelSerializer.DeserializeFile<Signs>(electronicSignaturesFilePath, true);
			if (null == signs)
				throw new InvalidOperationException("Electronic signatures file is invalid or damaged.");

			var definitions = this.GetElectronicSignatureDefinitions();

			// Show the signatures dialog
			var dialog = this.CreateElectronicSignatureInformationDialog(isProtocol, signs, definitions);
			dialog.ShowDialog();
		}

		/// <summary>
		/// Entries by users who no longer count stay in the list but are marked not valid.
		/// </summary>
		private ViewSignaturesWindow CreateElectronicSignatureInformationDialog(bool isProtocol, Signs signs, ElectronicSignatureDefinitions definitions)
		{
			var dialog = this.DialogFactory.CreateSecondaryDialog();
			dialog.Title = $"Electronic Signatures ({(isProtocol ? "Protocol" : "Results")})";
			dialog.Signatures = signs.Sign.Select(s =>
				{
					// The stored text ends in Z, so DateTime.Parse converts it to local time.
					// Sorting on it gives chronological order whatever the file order, and "F"
					// then formats it with the current culture's full date and time pattern.
					var signatureTime = DateTime.Parse(s.DateTime);
					var signatureUser = this.TrimTandemName(s.UserName, s.UserId);
					bool valid = this.CanAuthenticatedUserReadSignature(s.UserId);
					// Shows the configured reason name, or the raw ReasonId when the reason is no
					// longer defined.
					var signatureReason = definitions?.Reason?.FirstOrDefault(reason => reason.Id.Equals(s.ReasonId))?.Name ?? s.ReasonId;
					return new { DateTime = signatureTime, UserName = signatureUser, IsValid = valid, Reason = signatureReason, Description = s.Description };
				}).OrderBy(signature => signature.DateTime)
				.Select(signature => new ViewSignaturesWindow.SignatureEntry(signature.DateTime.ToString("F"), signature.UserName, signature.IsValid, signature.Reason, signature.Description))
				.ToList();
			return dialog;
		}

		/// <summary>
		/// An empty user id never counts. When signers must remain valid, the user must still exist
		/// and be enabled; otherwise any entry with an id counts. The view dialog, GetSignatures
		/// and the state queries all share this rule.
		/// </summary>
		private bool CanAuthenticatedUserReadSignature(string userID) {
			if (String.IsNullOrEmpty(userID)) return false;

			// If they were required, check that they are still a part of the system
			if (this.SignaturesSettings.SignatureRequiresSignerToRemainValid)
				return AuthenticatedAccount.GetUserSettings(userID)?.IsEnabled ?? false;
			else
				return true;
		}

		/// <summary>
		/// Returns the saved name unless the branch below applies. In that case the current first
		/// name, parsed from the user's present settings, is appended, so saved name A with current
		/// first name B reads "A (now B)".
		/// </summary>
		private string TrimTandemName(string savedUserName, string userID)
		{
			var userSettings = AuthenticatedAccount.GetUserSettings(userID);
			
			// A user without settings gives a null name, which is passed to ParseIdentityName as
			// is.
			string fullUserName = userSettings?.UserName;
			Identity.ParseIdentityName(fullUserName, out string fullFirstName, out string fullLastName);
			if (!Str.E(fullFirstName) && !Str.Cmpi(savedUserName, fullFirstName))
			{
				return $"{savedUserName} (now {fullFirstName})";
			}

			return savedUserName;
		}

		public ElectronicSignatureDefinitions GetElectronicSignatureDefinitions()
		{
			return SignaturesSettings.GetElectronicSignatureDefinitions();
		}

		/// <summary>
		/// Returns true, allowing the launch, when signatures are off, when the approval check does
		/// not apply to this user, or when the file is not a protocol package.
		/// </summary>
		public bool ValidateProtocolApproval(string protocolFilePath, bool showNotification)
		{
			// are signatures used?
			if (!SignaturesSettings.UseElectronicSignatures)
				return true;

			// is this user supposed to bother whether this protocol is approved?
			if (!AuthorizedOperations.CanPerformOperation(Operations.ProtocolApprovalForLaunch, true))
				return true;

			using (var package = PackageFactory.Create(protocolFilePath))
			{
				var protocolPackage = package.Package as IAssayPackageProtocol;
				if(null == protocolPackage)
					return true;

				// A missing, invalid or unsigned signatures file gives false, so such a protocol
				// is treated as not approved.
				bool isApproved = this.GetIsApproved(protocolPackage.ElectronicSignaturesFilePath);
				if (!isApproved && showNotification)
					DisplayProtocolNotApprovedMessage();
				return isApproved;
			}
		}

		public void DisplayProtocolNotApprovedMessage()
		{
			MessageBoxResult messageBoxResult = MessageBoxManager.Show("This protocol has not been approved for your use.\nYou are only authorized to launch protocols that are approved.\nPlease contact your system-administrator for further advice.", "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Hand);
		}

		/// <summary>
		/// False only when signatures are on, the mapped operation applies to this user, and the
		/// account is the anonymous one.
		/// </summary>
		public bool GetIsAuthenticatedOrHasResultsAuthorshipPermission(AuthoredOperation operation)
		{
			var operationType = AuthoredOperationExtensions.ToSecurityOperation(operation);

			// if authorship not enabled, or not needed for this operation, it works
			if (!SignaturesSettings.UseElectronicSignatures || !AuthorizedOperations.CanPerformOperation(operationType, true))
				return true;

			// otherwise, an authenticated account is needed to perform the operation
			return !AuthenticatedAccount.IsLoggedInAnonymous;
		}

		/// <summary>
		/// With a UI dispatcher set, the local function runs synchronously on it through Invoke, so
		/// prompts appear on the UI thread; Invoke returns object, hence the cast.
		/// </summary>
		public ISignatureReport ResolveResultsAuthorshipPermission(string electronicSignaturesFilePath, AuthoredOperation operation, bool isDocumentReadOnly, bool suppressDialogs)
		{
			// force prompts to show on the UI thread
			if (DispatcherHelper.UIDispatcher is not null)
				return (SignatureReport)DispatcherHelper.UIDispatcher.Invoke(
					new Func<string, AuthoredOperation, bool, bool, SignatureReport>(ResolveResultsAuthorshipPermission), 
					electronicSignaturesFilePath, 
					operation, 
					isDocumentReadOnly, 
					suppressDialogs);
			else
				return ResolveResultsAuthorshipPermission(electronicSignaturesFilePath, operation, isDocumentReadOnly, suppressDialogs);

			// Parameters shadow the outer ones. Returns a signed report with no save, lock or
			// unlock when authorship is not needed or already held, and an unsigned one when the
			// operation must be cancelled.
			SignatureReport ResolveResultsAuthorshipPermission(string electronicSignaturesFilePath, AuthoredOperation operation, bool isDocumentReadOnly, bool suppressDialogs)
			{
				if (false == SignaturesSettings.UseElectronicSignatures)
				{
					Log.Info("Electronic Signatures are not configured. The permission resolution request returns `Signed`.");
					return SignatureReport.CreateSigned(false, false, false);
				}

				// skip if this operation doesn't need an authored document to succeed
				var operationType = AuthoredOperationExtensions.ToSecurityOperation(operation);
				// CanPerformOperation reporting false means this operation needs no authorship for
				// this user; that fact is audited.
				if (false == AuthorizedOperations.CanPerformOperation(operationType, false))
				{
					AuthorizedOperations.AddAuditTrailEntryOperation(
						operationType,
						$"Authorship is not required for this operation.");
					return SignatureReport.CreateSigned(false, false, false);
				}

				// skip if this user is already the author of the document
				if (this.IsAuthor(electronicSignaturesFilePath))
					return SignatureReport.CreateSigned(false, false, false);

				// authorship is required but cannot be applied (for suppressed prompts)
				if (suppressDialogs)
				{
					// Only builds the text; in this branch it is audited and no message box is
					// shown.
					var reason = this.DisplayAuthorshipNotEnabledDueToAutomaticModeMessage(AuthenticatedAccount.IsLoggedInAnonymous, operation);
					AuthorizedOperations.AddAuditTrailEntryOperation(
						operationType,
						reason);
					// Passing operation == Save suppresses the cancellation notification for
					// saves, here and in the other refusal branches.
					this.DisplayResultsAuthorshipRequiredPromptOperationNotificationAndMessageCancelled(operation, operation == AuthoredOperation.Save);
					return SignatureReport.CreateUnsigned();
				}

				// On a locked file, HasAction succeeds only if an authorship reason also grants
				// Unlock.
				var isLocked = this.GetIsLocked(electronicSignaturesFilePath);
				var canSignAuthorship = this.HasAction(ActionType.TakeAuthorship, false, isLocked);

				string authorshipWarningMessage = $"The results cannot be {operation.ToPassiveVerb()} without an authorship signature";
				if (!canSignAuthorship)
				{
					string cannotAuthorshipSignMessage = $"{authorshipWarningMessage} and you do not have authorship signing rights.";
					AuthorizedOperations.AddAuditTrailEntryOperation(
						operationType,
						cannotAuthorshipSignMessage);
					var messageBoxResult = MessageBoxManager.Show(cannotAuthorshipSignMessage, "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					this.DisplayResultsAuthorshipRequiredPromptOperationNotificationAndMessageCancelled(operation, operation == AuthoredOperation.Save);
					return SignatureReport.CreateUnsigned();
				}

				// otherwise, prompt them to sign authorship before continuing
				string unauthoredMessage = $"{authorshipWarningMessage}. Do you want to sign the results file now and continue? (Pressing No will cancel the {operation.ToActiveVerb()} operation).";
				// Any answer other than Yes cancels the operation.
				var unauthoredMessageResult = MessageBoxManager.Show(unauthoredMessage, "Enhanced Security", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (unauthoredMessageResult != MessageBoxResult.Yes)
				{
					AuthorizedOperations.AddAuditTrailEntryOperation(
						operationType,
						$"{authorshipWarningMessage}. The signature prompt was cancelled by the user.");
					this.DisplayResultsAuthorshipRequiredPromptOperationNotificationAndMessageCancelled(operation, operation == AuthoredOperation.Save);
					return SignatureReport.CreateUnsigned();
				}

				// display the signature dialog
				var awesomeLock = this.DisplaySignDialog(electronicSignaturesFilePath, false, false, isDocumentReadOnly, new[] { ActionType.TakeAuthorship });
				// IsAuthor is re-checked because a signed report alone does not prove authorship.
				// A reason with an empty action list passes the forced TakeAuthorship filter but
				// grants no authorship.
				if (false == awesomeLock.IsSigned || false == this.IsAuthor(electronicSignaturesFilePath))
				{
					// signing was cancelled or failed
					AuthorizedOperations.AddAuditTrailEntryOperation(
						operationType,
						$"{authorshipWarningMessage}. The signature prompt was cancelled by the user.");
					this.DisplayResultsAuthorshipRequiredPromptOperationNotificationAndMessageCancelled(operation, operation == AuthoredOperation.Save);
					return SignatureReport.CreateUnsigned();
				}
				// The dialog's report is returned, so any lock or unlock flags it carries reach
				// the caller.
				return awesomeLock;
			}
		}

		/// <summary>
		/// Always uses the autologin wording because it passes isAnonymous true.
		/// </summary>
		public void DisplayForbiddenAutoLoginOperationMessage(AuthoredOperation operation)
		{
			string message = this.DisplayAuthorshipNotEnabledDueToAutomaticModeMessage(true, operation);
			var messageBoxResult = MessageBoxManager.Show(message, "Enhanced Security", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}

		/// <summary>
		/// Builds the refusal text only; callers decide whether to show or audit it.
		/// </summary>
		private string DisplayAuthorshipNotEnabledDueToAutomaticModeMessage(bool isAnonymous, AuthoredOperation operation)
		{
			string automaticQualifier = (isAnonymous ? "autologin" : "automatic");
			return $"{operation.ToIngVerb().ToTitleCase()} Results requires an authorship signature; this is not supported with the current configuration of {automaticQualifier} operations. Please contact your system-administrator to remove the authorship requirement for {automaticQualifier} operations or perform this operation under an authenticated account.";
		}

		private void DisplayResultsAuthorshipRequiredPromptOperationNotificationAndMessageCancelled(AuthoredOperation operation, bool suppressNotification = false)
		{
			if (!suppressNotification)
				this.NotificationService.Show($"The {operation.ToActiveVerb()} operation was cancelled.", $"{operation.ToActiveVerb().ToTitleCase()} Cancelled", NotificationType.Warning);
		}

		// checks if the current user may sign any reason having the given action
		private bool HasAction(ActionType actionType, bool isProtocol, bool isLocked)
		{
			var definitions = this.GetElectronicSignatureDefinitions();
			// False when definitions or reasons are missing. With isLocked true, a reason must
			// grant Unlock as well as the requested action, so a reason granting only
			// TakeAuthorship is ignored on a locked file.
			return definitions?.Reason?.Where(reason => reason.HasAction(actionType) && (!isLocked || reason.HasAction(ActionType.Unlock))).Any(reason => this.SignaturesSettings.CanUserSignDocument(reason.Id, isProtocol)) == true;
		}

		/// <summary>
		/// Tries the protocol interface first, then the results one; any other package kind counts
		/// as unlocked.
		/// </summary>
		public bool GetIsDocumentLocked(string documentPath)
		{
			// make sure they are using electronic signatures
			if (!SignaturesSettings.UseElectronicSignatures)
				return false;

			// The using declaration disposes the package only after GetIsLocked has read the
			// signatures file.
			using var package = PackageFactory.Create(documentPath);
			var protocolPackage = package.Package as IAssayPackageProtocol;
			if (protocolPackage is not null)
				return this.GetIsLocked(protocolPackage.ElectronicSignaturesFilePath);

			var resultsPackage = package.Package as IAssayPackageResults;
			if (resultsPackage is not null)
				return this.GetIsLocked(resultsPackage.ElectronicSignaturesFilePath);
				
			return false;
		}

		// Returns all "valid" signatures, the latest first
		public Data.Xml.SignsSign[] GetAllValidSignatures(string electronicSignaturesFilePath)
		{
			// If signatures not enabled or if signature information is not valid, return an empty list
			if (!SignaturesSettings.UseElectronicSignatures)
				return new Data.Xml.SignsSign[0];

			// A missing file is NotSigned and so also yields the empty array.
			if (ValidateSignatures(electronicSignaturesFilePath) != SignaturesState.Valid)
				return new Data.Xml.SignsSign[0];

			// If a results file doesn't exist, then there are currently no signatures
			var signsXmlFile = File.Exists(electronicSignaturesFilePath) ? ModelSerializer.DeserializeFile<Signs>(electronicSignaturesFilePath, true) : new Signs();
			// Entries whose signers no longer count are dropped, then the order is reversed so the
			// last written entry comes first.
			return this.GetSignatures(signsXmlFile.Sign).Reverse().ToArray();
		}

		// Returns the latest approve/disapprove signatures, ignores all other signatures
		public Data.Xml.SignsSign GetLatestApproveDisapproveSignature(string electronicSignaturesFilePath)
		{
			// Null when no qualifying entry from a counted signer exists, or when signatures are
			// off or the file is missing or invalid.
			return this.GetDocumentStateViaReader(electronicSignaturesFilePath,
				(ActionType[] actionType, Data.Xml.SignsSign currentSignature, ref Data.Xml.SignsSign latestSignature) =>
				{
					if (actionType.Contains(ActionType.Approve) || actionType.Contains(ActionType.Disapprove))
					{
						latestSignature = currentSignature;
						return true;
					}
					return false;
				}, (Data.Xml.SignsSign signature, ActionType[] actionType) => signature);
		}

		// Returns whether a protocol is approved or not
		public bool GetIsApproved(string electronicSignaturesFilePath)
		{
			// Same selection as GetLatestApproveDisapproveSignature, but only a selected entry
			// whose reason grants Approve gives true.
			return this.GetDocumentStateViaReader(electronicSignaturesFilePath,
				(ActionType[] actionType, Data.Xml.SignsSign currentSignature, ref Data.Xml.SignsSign latestSignature) =>
				{
					if (actionType.Contains(ActionType.Approve) || actionType.Contains(ActionType.Disapprove))
					{
						latestSignature = currentSignature;
						return true;
					}
					return false;
				}, (Data.Xml.SignsSign signature, ActionType[] actionType) => signature != null && actionType.Contains(ActionType.Approve));
		}

		// Returns the latest lock/unlock signature, ignores approve/disapprove and all other signatures
		public Data.Xml.SignsSign GetLatestLockUnlockSignature(string electronicSignaturesFilePath)
		{
			return this.GetDocumentStateViaReader(electronicSignaturesFilePath,
				(ActionType[] actionType, Data.Xml.SignsSign currentSignature, ref Data.Xml.SignsSign latestSignature) =>
				{
					// Unlike GetIsLocked, reasons that also grant Approve or Disapprove are
					// skipped, so the two can settle on different entries.
					if ((actionType.Contains(ActionType.Lock) || actionType.Contains(ActionType.Unlock)) &&
						!actionType.Contains(ActionType.Approve) && !actionType.Contains(ActionType.Disapprove))
					{
						latestSignature = currentSignature;
						return true;
					}
					return false;
				}, (Data.Xml.SignsSign signature, ActionType[] actionType) => signature);
		}

		// Returns whether a document is locked or not
		public bool GetIsLocked(string electronicSignaturesFilePath)
		{
			// A reason granting both Lock and Unlock counts as locking, because the evaluator only
			// checks for Lock.
			return this.GetDocumentStateViaReader<bool>(electronicSignaturesFilePath,
				(ActionType[] actionType, Data.Xml.SignsSign currentSignature, ref Data.Xml.SignsSign latestSignature) =>
				{
					if (actionType.Contains(ActionType.Lock) || actionType.Contains(ActionType.Unlock))
					{
						latestSignature = currentSignature;
						return true;
					}
					return false;
				}, (Data.Xml.SignsSign signature, ActionType[] actionType) => signature != null && actionType.Contains(ActionType.Lock));
		}

		// Returns true if the last valid authorship signature belongs to the current authenticated user
		public bool IsAuthor(string electronicSignaturesFilePath)
		{
			// Other users' authorship entries are never selected, so a later one by someone else
			// does not change the answer.
			return this.GetDocumentStateViaReader<bool>(electronicSignaturesFilePath,
				this.IsAuthorSignature,
				(Data.Xml.SignsSign signature, ActionType[] actionType) => signature != null);
		}

		/// <summary>
		/// The bool decides whether an entry is stacked; the ref parameter lets the selector record
		/// the entry it accepted.
		/// </summary>
		private delegate bool SignatureSelector(ActionType[] actionType, Data.Xml.SignsSign currentSignature, ref Data.Xml.SignsSign latestSignature);

		/// <summary>
		/// Returns default(T), false or null, when signatures are off or the file is not Valid.
		/// Otherwise selected entries are stacked in file order and popped from the latest until a
		/// counted signer is found. The evaluator then gets that entry and its reason's actions, or
		/// null for both.
		/// </summary>
		private T GetDocumentStateViaReader<T>(string electronicSignaturesFilePath, SignatureSelector signatureReader, Func<Data.Xml.SignsSign, ActionType[], T> evaluator)
		{
			if (signatureReader == null)
				throw new ArgumentNullException(nameof(signatureReader));
			if (evaluator == null)
				throw new ArgumentNullException(nameof(evaluator));

			// If signatures not enabled or if signature information is not valid, return the default
			if (!SignaturesSettings.UseElectronicSignatures)
				return default(T);

			if (ValidateSignatures(electronicSignaturesFilePath) != SignaturesState.Valid)
				return default(T);

			// If a results file doesn't exist, then there are currently no signatures
			var signsXmlFile = File.Exists(electronicSignaturesFilePath) ? ModelSerializer.DeserializeFile<Signs>(electronicSignaturesFilePath, true) : new Signs();

			// Fetched once and captured by GetActionTypes for every entry.
			var lookup = GetElectronicSignatureDefinitions();

			// This is a stack of the selected signatures from the earliest to the latest, each with the actions of its reason.
			var stack = new Stack<Tuple<Data.Xml.SignsSign, ActionType[]>>();

			// CurrentSignature and LatestSignature
			Data.Xml.SignsSign currentSignature = null;
			ActionType[] SelectActionTypes = null;

			foreach (var sign in (signsXmlFile?.Sign ?? Enumerable.Empty<Data.Xml.SignsSign>()))
			{
				// Figure out the action type of this signature
				var actionTypes = GetActionTypes(sign.ReasonId);

				// Check if the signature is of the required type
				if (signatureReader(actionTypes, sign, ref currentSignature))
				{
					stack.Push(Tuple.Create(sign, actionTypes));
				}
			}

			// Example for GetIsLocked with signers required to stay valid: entries are Lock by A,
			// Unlock by B, then Lock by now-disabled C. Popping skips C and stops at B, and the
			// evaluator sees Unlock, so the document reads as unlocked.
			while (true)
			{
				if (!stack.Any())
				{
					// No signature of a valid signer was found
					currentSignature = null;
					// Both become null, which every evaluator here maps to false or null.
					SelectActionTypes = null;
					break;
				}

				var lastSign = stack.Pop();
				currentSignature = lastSign.Item1;
				SelectActionTypes = lastSign.Item2;
				if (this.CanAuthenticatedUserReadSignature(currentSignature.UserId))
				{
					// The latest valid signature was processed, exit the loop
					break;
				}
			}

			return evaluator(currentSignature, SelectActionTypes);

			ActionType[] GetActionTypes(string signCause)
			{
				// An unknown ReasonId, or a definition without actions, gives an empty array,
				// which no selector accepts.
				return lookup?.Reason?.FirstOrDefault(sc => sc.Id == signCause)?.Action?.Select(a => a.Type)?.ToArray() ?? new ActionType[] { };
			}
		}

		// Returns the signatures whose signers are still valid
		IEnumerable<Data.Xml.SignsSign> GetSignatures(Data.Xml.SignsSign[] signatures)
		{
			// Lazy: signers are checked only as the caller enumerates, and a null array yields
			// nothing.
			foreach(var signature in(signatures ?? Enumerable.Empty<Data.Xml.SignsSign>()))
			{
				// Check if the signature is signed by a valid user
				if (this.CanAuthenticatedUserReadSignature(signature.UserId))
				{
					yield return signature;
				}
			}
		}

		/// <summary>
		/// Accepts only entries whose reason grants TakeAuthorship and whose user id equals the
		/// logged-in user's id.
		/// </summary>
		private bool IsAuthorSignature(ActionType[] actionTypes, Data.Xml.SignsSign currentSignature, ref Data.Xml.SignsSign latestSignature)
		{
			if (!actionTypes.Contains(ActionType.TakeAuthorship) ||
				currentSignature.UserId != this.AuthenticatedAccount.LoggedInUserId)
			{
				return false;
			}
			latestSignature = currentSignature;
			return true;
		}
	}
}
