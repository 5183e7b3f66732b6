/*
 * Registers, for the metadata context, a factory that builds a new MetadataMacroBundle for each
 * requested key style, all sharing the one provider given at construction.
 */
using System;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Macro.Desktop
{
    public class MetadataMacroSource : TypedMacroSourceBase
    {
        public MetadataMacroSource(
            IMetadataProvider metadataProvider,
            ILog log)
            : base(log)
        {
            // Fails at construction rather than later, when a bundle is built.
            if (metadataProvider == null) throw new ArgumentNullException(nameof(metadataProvider));

            MetadataProvider = metadataProvider;

            TypesMap[MacroContextTypes.Metadata] = CreateBundle;
        }

        private IMetadataProvider MetadataProvider { get; }

        private IMacroBundle CreateBundle(IMacroKeyStyle style)
        {
            return new MetadataMacroBundle(style, MetadataProvider);
        }
    }
}
