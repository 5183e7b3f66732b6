namespace NormeRex.Tests
{
    using System;
    using NormeRex.Desktop.Impersonation;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Security;
    using NormeRex.Security;
    using Xunit;

    /// <summary>
    /// 130's containers as the elevated processes (207's context menu) build them: the services without WPF types.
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
    }
}
