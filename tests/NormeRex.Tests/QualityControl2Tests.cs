namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.Security;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Packages;
    using Xunit;

    /// <summary>
    /// The Analysis program's protocol QC gateways, which the data hub registers as IProtocolQCGateway (the one keeping
    /// the report inclusion in the QC settings, or the one keeping it as the analysis' QC results report). Their saves
    /// and removals write to the audit trail through the security client, which names WPF types and cannot load here:
    /// the tests follow the paths that write no entry.
    /// </summary>
    public class QualityControl2Tests
    {
        private static IProtocolQCGateway Gateway(string className, Settings settings, Editor editor = null)
        {
            var container = new DependencyContainer();
            container.RegisterInstance<IQCGateway>(settings);
            container.RegisterFactory<IAssayPackageContent>(_ => null);
            container.RegisterFactory<ISecurityManagerClient>(_ => null);
            if (editor != null)
                container.RegisterInstance<IMatrixTransformAnalysisEditor>(editor);
            var type = typeof(IProtocolQCGateway).Assembly.GetType("ImportWizard." + className, true);
            return (IProtocolQCGateway)Activator.CreateInstance(type, container);
        }

        [Fact]
        public void TheSettingsGatewayIncludesTheQcInTheReportAsTheStoredSettingsSay()
        {
            var settings = new Settings { Stored = new QualityControl { AddQCContentToReport = true } };
            var gateway = Gateway("QCContentReportGateway", settings);

            Assert.True(gateway.IsIncludedToReport());
            settings.Stored.AddQCContentToReport = false;
            Assert.False(gateway.IsIncludedToReport());
        }

        [Fact]
        public void TheResultsReportGatewayRemovesTheQcReportEvenWithoutSettings()
        {
            var editor = new Editor();
            editor.Reports.Add(typeof(QCResultsReport));
            var settings = new Settings();
            var gateway = Gateway("QCResultsReportGateway", settings, editor);

            Assert.True(gateway.IsIncludedToReport());
            // No settings: nothing is removed from the package and no audit entry is written, but the report goes.
            gateway.Remove();

            Assert.False(gateway.IsIncludedToReport());
            Assert.Equal(0, settings.Removals);
        }

        /// <summary>The protocol's QC settings as the package's gateway holds them.</summary>
        private sealed class Settings : IQCGateway
        {
            public QualityControl Stored { get; set; }

            public int Removals { get; private set; }

            public bool Exists() => Stored != null;

            public QualityControl Get() => Stored;

            public void Set(QualityControl qualityControl) => Stored = qualityControl;

            public void Remove()
            {
                Stored = null;
                Removals++;
            }

            public IDisposable Subscribe(NormeRex.PlugIns.IObserver<QualityControl> observer) => null;
        }

        /// <summary>The report items of the analysis, by type.</summary>
        private sealed class Editor : IMatrixTransformAnalysisEditor
        {
            public List<Type> Reports { get; } = new List<Type>();

            public void AddReport<T>() where T : ReportItemBase, new() => Reports.Add(typeof(T));

            public bool ContainsReport<T>() => Reports.Contains(typeof(T));

            public void RemoveReport<T>() => Reports.Remove(typeof(T));

            public void AddTransform(ClassName className, int insertPosition) { }

            public void RemoveTransform(int removePosition) { }

            public void AddEvaluationTable() { }

            public void RemoveEvaluationTable(int removePosition) { }

            public void AddValidationTable() { }

            public void RemoveValidationTable(int index) { }

            public void AddAdviceTable() { }

            public void RemoveAdviceTable(int index) { }

            public void AddAdviceCondition(int adviceTableIndex) { }

            public void RemoveAdviceCondition(int tableIndex, int removedConditionIndex) { }

            public void RemoveReport(int removePosition) { }
        }
    }
}
