/*
 * Exposes a matrix transform analysis model as a macro named after it. The value is not stored:
 * each read of Value hands the model to the bundle for evaluation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using NormeRex.Data.Analysis;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Packages;

namespace CommonHelpers
{
    /// <summary>
    /// Placeholder named after the matrix transform model, whose value the bundle evaluates on each
    /// read.
    /// </summary>
    internal class MatrixTransformMacro : NormeRex.Macro.MacroBase
    {
        /// <summary>
        /// Passed unchanged to the bundle on every read; its Name also becomes the macro key.
        /// </summary>
        private readonly NormeRex.Data.Xml.MatrixTransformAnalysisMacro model;
        private readonly NormeRex.Macro.Desktop.Bundles.MtaMacroBundleBase bundle;

        /// <summary>
        /// Both arguments are required.
        /// </summary>
        public MatrixTransformMacro(MatrixTransformAnalysisMacro macro, NormeRex.Macro.Desktop.Bundles.MtaMacroBundleBase bundle)
        : base(macro.Name, null)
        {
            this.model = macro != null ? macro : throw new ArgumentNullException("macro");
            this.bundle = bundle != null ? bundle : throw new ArgumentNullException("bundle");
        }

        private NormeRex.Data.Xml.MatrixTransformAnalysisMacro Model { get => this.model; }

        private NormeRex.Macro.Desktop.Bundles.MtaMacroBundleBase Bundle { get => this.bundle; }

        /// <summary>
        /// No caching here, so two reads can return different values if the bundle's results change
        /// between them.
        /// </summary>
        public override string Value { get => Bundle.EvaluateMacro(Model); }
    }
}
