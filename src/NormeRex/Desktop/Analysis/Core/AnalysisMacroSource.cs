/*
 * Builds the analysis root macro source by resolving five custom macro sources from the dependency
 * container and handing them to the base class as a sequence.
 */
namespace NormeRex.Desktop.Analysis.Core
{
    using System.Collections.Generic;

    using ImportWizard;

    using NormeRex.PlugIns;
    using NormeRex.Macro.Desktop;
    using NormeRex.Macro;

    public class AnalysisMacroSource : RootMacroSourceBase
    {
        public AnalysisMacroSource(IDependencyContainer container)
            : base(container)
        {
        }

        protected override IEnumerable<IMacroSource<MacroContext>> EnumerateCustomSources()
        {
            // Because this is an iterator, each Resolve runs only when enumeration reaches it, in
            // the listed order, and runs again on every new enumeration.
            yield return this.Container.Resolve<AssayPackageMacroSource>();
            yield return this.Container.Resolve<ReportExtrasMacroSource>();
            yield return this.Container.Resolve<EvaluationMacroSource>();

            yield return this.Container.Resolve<MatrixTransformMacroSource>();
            yield return this.Container.Resolve<MetadataMacroSource>();
        }
    }
}
