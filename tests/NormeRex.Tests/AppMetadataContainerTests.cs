namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using NormeRex.Desktop.Impersonation;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Security;
    using NormeRex.Security;
    using Xunit;

    /// <summary>
    /// The AppMetadata containers as the elevated processes (the security context menu) build them: the services without
    /// WPF types.
    /// </summary>
    public class AppMetadataContainerTests
    {
        [Fact]
        public void ElevatedContainerEnablesEveryFeatureAndRunsWithoutAccountAsTheCurrentUser()
        {
            var container = new ElevatedContainer();

            Assert.True(container.Resolve<IsFeatureEnabledDelegate>()());

            var impersonation = container.Resolve<IImpersonation>();
            Assert.IsType<NativeImpersonation>(impersonation);
            Assert.Same(impersonation, container.Resolve<IImpersonation>());
            Assert.Equal(Environment.UserName, impersonation.Impersonate(ImpersonationAccount.Empty, () => Environment.UserName));
        }

        [Fact]
        public void FolderAccessWithoutImpersonationIsCheckedAsTheCurrentUser()
        {
            var impersonation = new Container().Resolve<IImpersonation>();
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var settings = new ImpersonationSettings(false, "nobody", "wrong");

                var result = impersonation.ValidateFolderAccess(settings, folder);
                Assert.True(result.IsValid && result.CanRead && result.CanWrite);
                Assert.Empty(Directory.GetFiles(folder));

                var missing = impersonation.ValidateFolderAccess(settings, Path.Combine(folder, "missing"));
                Assert.True(missing.IsCredentialsValid);
                Assert.False(missing.IsFolderPathValid);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
