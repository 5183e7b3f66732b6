/*
 * Exposes the wizard step's metadata through IMetadataProvider. Each GetMetaData call reads the
 * step's MetaData property afresh, so later changes to the step show up.
 */
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using System;
using System.Collections.Generic;

namespace ImportWizard
{
    class MetadataProvider : IMetadataProvider
    {
        private readonly ProtocolWizardStep context;

        public MetadataProvider(ProtocolWizardStep context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public IEnumerable<MetaData> GetMetaData()
        {
            return context.MetaData;
        }
    }
}
