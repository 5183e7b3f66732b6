/*
 * Loads and saves the shared resource reference list as an XML file in the assay data's settings
 * folder. The path is rebuilt from the injected assay data on every call, so loading and saving
 * always use the current root and settings folder. Loading never returns null: a missing list
 * comes back as an empty one.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using System;
using System.IO;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    public class CommonResourceReferencesOperations
    {
        private readonly IAssayData _assayData;

        private string CommonResourceReferencesFileName
        {
            // Path.Combine joins root, settings folder and file name in that order; if the
            // settings folder path is itself rooted, Combine drops the data root.
            get { return Path.Combine(_assayData.DataRootFilePath, _assayData.SettingsFolderPath, CommonResourceReferencesFile); }
        }

        private const string CommonResourceReferencesFile = "resourceReference.config.xml";

        public CommonResourceReferencesOperations(IAssayData assayData)
        {
            if (assayData == null) throw new ArgumentNullException("assayData");

            _assayData = assayData;
        }

        public ResourceReferences GetCommonResourceReferences()
        {
            var resourceReferences = ModelSerializer.DeserializeFile<ResourceReferences>(CommonResourceReferencesFileName, true);
            // A null result or a null Reference array is replaced by an instance with an empty
            // array, so callers can enumerate Reference without null checks.
            if (resourceReferences == null || resourceReferences.Reference == null)
                return new ResourceReferences { Reference = new ResourceReferencesReference[0] };
            return resourceReferences;
        }

        public void SaveCommonResourceReferences(ResourceReferences resourceReferences)
        {
            bool success = ModelSerializer.SerializeToFile(resourceReferences, CommonResourceReferencesFileName);
        }
    }
}
