namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Runtime.Serialization;
    using NormeRex.Common.Desktop.ApplicationHelpers;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Security;
    using NormeRex.Desktop.Signatures;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Notifications;
    using NormeRex.PlugIns.Signatures;
    using NormeRex.Security.Common;
    using NormeRex.Security.Data.Interfaces;
    using NormeRex.Security.Data.Models;
    using Xunit;
    using ActionType = NormeRex.Security.Data.Models.ActionType;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// Electronic signatures beneath the signing dialogs (the desktop container's IElectronicSignatures) and
    /// NormeRex.Common.Desktop's common resource references. The operator is made without its constructor: it takes a
    /// message box manager, whose members name WPF types, which Mono cannot load (not even as a fake); every rule tested
    /// here runs without a message box. Its lock, approval and authorship readers cannot run under Mono: their lambdas
    /// share a compiler-made class with the view-signatures window's row lambda, whose type is of that window.
    /// </summary>
    public class ElectronicSignaturesTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly HashSet<string> disabledUsers = new HashSet<string>();
        private bool signerMustRemainValid;
        private bool authorshipRequired;
        private bool anonymous;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SignaturesOfSignersStillValidAreListedLatestFirst()
        {
            var signatures = CreateOperator();
            var path = Path.Combine(folder, "results.signatures.xml");
            Assert.Equal(SignaturesState.NotSigned, signatures.ValidateSignatures(path));
            Assert.Empty(signatures.GetAllValidSignatures(path));

            WriteSignatures(path, Sign("anna", "lock"), Sign("ben", "author"));
            Assert.Equal(SignaturesState.Valid, signatures.ValidateSignatures(path));
            Assert.Equal(new[] { "ben", "anna" }, signatures.GetAllValidSignatures(path).Select(s => s.UserId));

            // A signer who must remain valid and has been disabled no longer counts.
            signerMustRemainValid = true;
            disabledUsers.Add("ben");
            Assert.Equal(new[] { "anna" }, signatures.GetAllValidSignatures(path).Select(s => s.UserId));
        }

        [Fact]
        public void SignaturesChangedAfterTheirChecksumAreRefused()
        {
            var signatures = CreateOperator();
            var path = Path.Combine(folder, "protocol.signatures.xml");
            WriteSignatures(path, Sign("anna", "approve"));

            var file = ModelSerializer.DeserializeFile<Signs>(path, true);
            file.Sign = file.Sign.Concat(new[] { Sign("ben", "lock") }).ToArray();
            ModelSerializer.SerializeToFile(file, path);

            Assert.Equal(SignaturesState.Invalid, signatures.ValidateSignatures(path));
            Assert.Empty(signatures.GetAllValidSignatures(path));

            // A checksum damaged in the file (no longer base64) refuses them too.
            WriteSignatures(path, Sign("anna", "approve"));
            file = ModelSerializer.DeserializeFile<Signs>(path, true);
            file.CheckSum = "*" + file.CheckSum.Substring(1);
            ModelSerializer.SerializeToFile(file, path);

            Assert.Equal(SignaturesState.Invalid, signatures.ValidateSignatures(path));
        }

        [Fact]
        public void ResultsNeedingAuthorshipAreRefusedToAnAnonymousAccount()
        {
            var signatures = CreateOperator();
            anonymous = true;
            Assert.True(signatures.GetIsAuthenticatedOrHasResultsAuthorshipPermission(AuthoredOperation.Export));

            authorshipRequired = true;
            Assert.False(signatures.GetIsAuthenticatedOrHasResultsAuthorshipPermission(AuthoredOperation.Export));
            Assert.True(signatures.GetIsAuthenticatedOrHasResultsAuthorshipPermission(AuthoredOperation.Print));
            anonymous = false;
            Assert.True(signatures.GetIsAuthenticatedOrHasResultsAuthorshipPermission(AuthoredOperation.Export));
        }

        [Fact]
        public void TheSignDialogSavesOnLockingAndAddsAuthorshipOnlyForOtherReasons()
        {
            // The sign dialog's view model is internal to the library (App.Auditing): reached by reflection.
            var type = typeof(ElectronicSignaturesOperator).Assembly.GetType("App.Auditing.SignDialogViewModel", true);
            var viewModel = Activator.CreateInstance(type, true);
            object Get(string name) => type.GetProperty(name).GetValue(viewModel);
            var reasons = new[] { Reason("review", ActionType.Approve), Reason("author", ActionType.TakeAuthorship), Reason("lock", ActionType.Lock) };
            type.GetMethod("Configure").Invoke(viewModel, new object[] { reasons, true, true, false, "results" });
            Assert.Equal("Sign Assay Results", Get("Title"));

            // Signing for another reason while saving records an authorship signature too (the results may be authored).
            type.GetProperty("ShouldSaveDocument").SetValue(viewModel, false);
            Assert.False((bool)Get("ShouldTakeAuthorship"));
            type.GetProperty("ShouldSaveDocument").SetValue(viewModel, true);
            Assert.True((bool)Get("ShouldTakeAuthorship"));
            Assert.True((bool)Get("IsSaveOptionEnabled"));

            type.GetProperty("SelectedReasonIndex").SetValue(viewModel, 1);
            Assert.False((bool)Get("ShouldTakeAuthorship"));

            // A locking reason saves the document: the option is ticked and cannot be unticked.
            type.GetProperty("ShouldSaveDocument").SetValue(viewModel, false);
            type.GetProperty("SelectedReasonIndex").SetValue(viewModel, 2);
            Assert.True((bool)Get("ShouldSaveDocument"));
            Assert.False((bool)Get("IsSaveOptionEnabled"));
        }

        [Fact]
        public void TheSignDialogWithNoReasonsLetsItsOptionsBeRead()
        {
            var type = typeof(ElectronicSignaturesOperator).Assembly.GetType("App.Auditing.SignDialogViewModel", true);
            var viewModel = Activator.CreateInstance(type, true);
            object Get(string name) => type.GetProperty(name).GetValue(viewModel);
            type.GetMethod("Configure").Invoke(viewModel, new object[] { new ElectronicSignatureDefinitionsReason[0], true, true, true, "results" });

            Assert.Null(Get("SelectedReason"));
            Assert.True((bool)Get("ShouldTakeAuthorship"));
            Assert.True((bool)Get("ShouldMakeWritable"));
        }

        [Fact]
        public void CommonResourceReferencesAreReadFromTheSettingsFolder()
        {
            var assayData = Fake<IAssayData>(("get_DataRootFilePath", _ => folder), ("get_SettingsFolderPath", _ => "Settings"));
            Directory.CreateDirectory(Path.Combine(folder, "Settings"));
            var operations = new CommonResourceReferencesOperations(assayData);
            Assert.Empty(operations.GetCommonResourceReferences().Reference);

            File.WriteAllText(Path.Combine(folder, "Settings", "resourceReference.config.xml"),
                "<ResourceReferences><Reference Text=\"Kit insert\" Link=\"http://localhost/kit.pdf\" /><Reference Link=\"\\\\server\\sops\" /></ResourceReferences>");
            var references = operations.GetCommonResourceReferences().Reference;
            Assert.Equal(new[] { "Kit insert", null }, references.Select(r => r.Text));
            Assert.Equal(@"\\server\sops", references[1].Link);
        }

        private ElectronicSignaturesOperator CreateOperator()
        {
            var definitions = new ElectronicSignatureDefinitions
            {
                Reason = new[]
                {
                    Reason("lock", ActionType.Lock),
                    Reason("unlock", ActionType.Unlock),
                    Reason("author", ActionType.TakeAuthorship),
                    Reason("approve", ActionType.Approve),
                },
            };
            var settings = Fake<ISignaturesSettings>(
                ("get_UseElectronicSignatures", _ => true),
                ("get_SignatureRequiresSignerToRemainValid", _ => signerMustRemainValid),
                ("CanUserSignDocument", _ => true),
                ("GetElectronicSignatureDefinitions", _ => definitions));
            var account = Fake<IAuthenticatedAccount>(
                ("get_LoggedInUserId", _ => "anna"),
                ("get_IsLoggedInAnonymous", _ => anonymous),
                ("GetUserSettings", a => Fake<IUserSettings>(("get_IsEnabled", _ => !disabledUsers.Contains((string)a[0])))));
            var operations = Fake<IAuthorizedOperations>(
                ("CanPerformOperation", a => authorshipRequired && a[0] == Operations.ResultsAuthorshipForExporting));

            var signatures = (ElectronicSignaturesOperator)FormatterServices.GetUninitializedObject(typeof(ElectronicSignaturesOperator));
            Set(signatures, "authorizedOperations", operations);
            Set(signatures, "signaturesSettings", settings);
            Set(signatures, "authenticatedAccount", account);
            Set(signatures, "notificationService", Fake<INotificationService>());
            Set(signatures, "log", Fake<ILog>());
            return signatures;
        }

        private static ElectronicSignatureDefinitionsReason Reason(string id, ActionType action)
        {
            return new ElectronicSignatureDefinitionsReason
            {
                Id = id,
                Name = id,
                Action = new[] { new ElectronicSignatureDefinitionsReasonAction { Type = action } },
            };
        }

        private static SignsSign Sign(string userId, string reasonId)
        {
            return new SignsSign { UserId = userId, UserName = userId, ReasonId = reasonId, DateTime = "2026-01-01 10:00:00Z", Description = $"{userId} signed; reason: {reasonId}" };
        }

        // The signatures file as the sign dialog's operator writes it: the signatures and the hash over them.
        private static void WriteSignatures(string path, params SignsSign[] signs)
        {
            var file = new Signs { Sign = signs, CheckSum = HashOps.CreateStringHash(ModelSerializer.SerializeToString(signs)) };
            Assert.True(ModelSerializer.SerializeToFile(file, path));
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static T Fake<T>(params (string Method, Func<object[], object> Answer)[] answers)
        {
            return (T)new FakeProxy(typeof(T), answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();
        }

        private class FakeProxy : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> answers;

            public FakeProxy(Type type, Dictionary<string, Func<object[], object>> answers) : base(type)
            {
                this.answers = answers;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var args = call.Args.ToArray();
                var result = answers.TryGetValue(method.Name, out var answer)
                    ? answer(args)
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }
    }
}
