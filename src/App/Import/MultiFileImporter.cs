/*
 * Merges the results of importing several data files into one result that holds one container per
 * file. Each file contributes its first imported data block, a container name, its metadata
 * renamed with a plate prefix and any integrity findings. All files must share one plate width and
 * height. The first file's measurement and import method description then stand for the whole set.
 */
using System.Linq;
using NormeRex.Data.Import;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.Data;
using System.Collections.Generic;
using NormeRex.PlugIns.Logging;
using NormeRex.ImportMethods;

namespace App.Import
{
    internal class MultiFileImporter
    {
        public CustomImportResult CombineImportResults(IEnumerable<ICustomImportResult> customImportResults)
        {
            var customDataImportResults = customImportResults != null ? customImportResults.ToArray() : null;
            // A null or empty input returns a result that carries only a message and no data.
            if(customDataImportResults == null || customDataImportResults.Length == 0)
            {
                return new CustomImportResult("No files were imported.");
            }
            var measurementOfEachFile = customDataImportResults.Select(x=>x.Measurements).ToArray();
            var intergrityResults = customDataImportResults.Where(x=>x.IntegrityValidationResult!=null).SelectMany(x=>x.IntegrityValidationResult);

            var importedData = customDataImportResults.Select(x=>x.ImportedData[0]);
            // When ContainerIDs is null, the file gets a numbered name: the third file becomes
            // "Plate 3", or "Analyte 3" when its measurement uses plex containers.
            var containerIds = customDataImportResults.Select((x,i)=>x.ContainerIDs?[0]??
                string.Format("{0} {1}",x.Measurements.UsePlexContainers?"Analyte":"Plate",i+1)).ToArray();
            var fileMetaData = customDataImportResults.SelectMany((x,i)=>x.MetaData.Select(c=>MetaDataHelper.AppendNamePrefix(c,string.Format("Plate {0}",i+1)))).ToArray();

            var measurementDistincts = measurementOfEachFile.Select(x=>new {Width=x.Width,Height=x.Height})
                .Distinct().ToList();

            // Files are compared by their distinct width and height pairs. For example, 12x8 and
            // 24x16 give "12x8;24x16" in the message.
            if(measurementDistincts.Count > 1)
            {
                var size = string.Join(";",measurementDistincts.Select(x=>string.Join("x",x.Width,x.Height)));
                throw new CustomImportMessageException("The selected data files contain data measured using different plate dimensions ("+ size +"). Multiple plate data can only be processed for files measured using the same plate dimensions.");
            }
            var actualMeasurement = measurementOfEachFile[0];
            return new CustomImportResult(fileMetaData,null,
                    new Containers<double>(importedData,null),
                    containerIds,
                    actualMeasurement,
                    customDataImportResults[0].ImportedMethodDescription,
                    null){
                        IntegrityValidationResult = new IntegrityValidationResult(intergrityResults)
                    };
        }
    }
}
