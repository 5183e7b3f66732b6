namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Remoting;
    using NormeRex.Common;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Saam;
    using NormeRex.Factory;
    using IPlugInFactory = NormeRex.PlugIns.IPlugInFactory;
    using IProxyFactory = NormeRex.PlugIns.IProxyFactory;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Saam;
    using NormeRex.PlugIns.Security;
    using Xunit;

    public class PlugInsTests
    {
        private static string LibraryPath => typeof(PlugInFactory).Assembly.Location;

        [Fact]
        public void PlugInFactoryLoadsAPlugInByAssemblyPathAndClassName()
        {
            IPlugInFactory factory = new PlugInFactory();

            var log = factory.LoadAndCreatePlugIn<ILog>(LibraryPath, "normerex.desktop.logging.log");

            Assert.IsType<Log>(log);
        }

        [Fact]
        public void PlugInFactoryRefusesUnknownClassesAndWrongTypes()
        {
            IPlugInFactory factory = new PlugInFactory();

            Assert.Throws<ArgumentException>(() => factory.LoadAndCreatePlugIn<ILog>(LibraryPath, "NormeRex.Desktop.Logging.NoSuchLog"));
            var wrongType = Assert.Throws<ArgumentException>(() => factory.LoadAndCreatePlugIn<ILog>(LibraryPath, typeof(TemporaryPathManager).FullName));
            Assert.IsType<InvalidOperationException>(wrongType.InnerException);
        }

        [Fact]
        public void ProxyFactoryCreatesThePlugInInItsOwnAppDomainAndUnloadsIt()
        {
            IProxyFactory factory = new ProxyFactory(new Log());

            var proxy = factory.Create<TemporaryPathManager>(null, "NormeRexPlugInsTests");
            var manager = proxy.Instance;
            Assert.True(RemotingServices.IsTransparentProxy(manager));
            var path = manager.GenerateTemporaryFilePath(".xml");
            Assert.StartsWith(manager.TemporaryInstanceDirectory, path);
            Assert.True(Directory.Exists(manager.TemporaryInstanceDirectory));
            manager.Dispose();
            proxy.Dispose();

            Assert.ThrowsAny<Exception>(() => manager.TemporaryInstanceDirectory);
            // No matching constructor: the failure is logged and the proxy holds no instance.
            using (var failed = factory.Create<TemporaryPathManager>(null, 1, 2, 3))
            {
                Assert.Null(failed.Instance);
            }
        }

        [Fact]
        public void SaamMessagesRaisedBeforeAHostIsBoundReachItInOrder()
        {
            ISaamProvider provider = new SaamProvider();
            var host = new RecordingHost();

            provider.Display(KnownNotifications.RecalculationRequired, SaamMessageType.Information, true, false, "Press Calculate");
            provider.Remove(KnownNotifications.ProtocolReadonly);
            provider.RemoveGroup(KnownNotificationGroups.Calculation);
            Assert.Empty(host.Calls);
            provider.BindHost(host);
            provider.Display(KnownNotifications.ProtocolReadonly.Id, SaamMessageType.Warning, false, true, "Read-only");

            Assert.Equal(new[] { "add F3E6191F", "remove 4800760E", "group Calculation", "add 4800760E" }, host.Calls);
            var first = host.Added[0];
            Assert.Same(KnownNotifications.RecalculationRequired, first.NotificationKind);
            Assert.Equal("Press Calculate", first.Message);
            Assert.Equal(SaamMessageType.Warning, host.Added[1].Type);
        }

        [Fact]
        public void SaamHostsAreRestoredAndKnownNotificationsCarryTheirGroups()
        {
            var provider = new SaamProvider();
            var first = new RecordingHost();
            var second = new RecordingHost();
            provider.BindHost(first);
            provider.BindHost(second);
            provider.UnBindHost(second);
            provider.RemoveGroup(KnownNotificationGroups.Calculation);

            Assert.Single(first.Calls);
            Assert.Empty(second.Calls);
            var known = NotificationExtensions.GetKnownNotifications<NotificationKind>(typeof(KnownNotifications)).ToList();
            Assert.Contains(KnownNotifications.RecalculationRequired, known);
            Assert.Equal(new[] { KnownNotificationGroups.Calculation }, KnownNotifications.RecalculationRequired.Groups);
            Assert.Empty(KnownNotifications.ProtocolReadonly.Groups);
        }

        [Fact]
        public void ApplicationContextRecordsTheLicenceCheckAtCreation()
        {
            var licensed = false;
            var factory = new ApplicationContextFactory(new ApplicationConfiguration("Analysis"), () => licensed);

            var before = factory.Create();
            licensed = true;

            Assert.False(before.IsLicensed);
            Assert.True(factory.Create().IsLicensed);
            Assert.Throws<ArgumentNullException>(() => new ApplicationContextFactory(new ApplicationConfiguration("Analysis"), null));
        }

        private sealed class RecordingHost : ISaamHostControl
        {
            public List<string> Calls { get; } = new List<string>();
            public List<SaamSettings> Added { get; } = new List<SaamSettings>();

            public void EnqueueAddSaam(SaamSettings saam)
            {
                this.Added.Add(saam);
                this.Calls.Add("add " + Short(saam.NotificationKind.Id));
            }

            public void Remove(Guid saamId) => this.Calls.Add("remove " + Short(saamId));

            public void RemoveGroup(string groupName) => this.Calls.Add("group " + groupName);

            private static string Short(Guid id) => id.ToString("N").Substring(0, 8).ToUpperInvariant();
        }
    }
}
