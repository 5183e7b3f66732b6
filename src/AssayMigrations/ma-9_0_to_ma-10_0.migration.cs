/*
 * Brings assays up to version 10.0 by giving every measurement matrix an id, then pointing the
 * plug-in configuration at the first supported matrix. MigrateAssay runs these two steps in that
 * order, so the reference update sees the ids the first step assigned. Ids come from the first
 * source that yields matrices: the analysis's raw matrices, a fixed set built from the raw-data
 * edit box template, or the existing measurements named by type and position. If none of them
 * yields any matrices, the assay is rejected.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AssayMigrations
{
#pragma warning disable
    internal class MatrixTransformMigration : AssayFileMigrator
    {
        private readonly Version lowestVersion;
        private readonly Version highestVersion = new Version(10, 0);
        public MatrixTransformMigration()
        {
        }

        protected override Version LowestVersion
        {
            get
            {
                return lowestVersion;
            }
        }

        protected override Version HighestVersion
        {
            get
            {
                return highestVersion;
            }
        }

        protected override void MigrateAssay(assay currentAssay)
        {
            MatrixTransformAnalysis analysis = currentAssay.GetMTAConfiguration();
            MigrateMeasurements(currentAssay, analysis);
            MigrateRawMatrixReferences(currentAssay, analysis);
        }

        private void MigrateMeasurements(assay currentAssay, MatrixTransformAnalysis analysis)
        {
            if (!HasUnnamedMeasurements(currentAssay))
            {
                return;
            }
            assay target = currentAssay;
            Matrix[] matrices = (analysis != null) ? analysis.GetRawMatrices() : null;
            if (matrices == null)
            {
                // Each fallback returns null when it has nothing to offer, so the chain moves on;
                // if all of them fail, the exception ends this migration. An unsupported template
                // throws from CreateRawMatrices instead of falling through to the next source.
                matrices = GetMatricesFromSections(currentAssay.sections) ?? NameMeasurements(currentAssay.Measurements) ?? throw new AssayDataInvalidException("The data matrices was not recognized.", ExceptionHolder.LastException);
            }
            target.Measurements = matrices;
        }

        /// <summary>
        /// Null measurements count as unnamed, but an empty array does not, because Any on zero
        /// items is false; an assay with zero measurements is therefore left unchanged.
        /// </summary>
        private bool HasUnnamedMeasurements(assay currentAssay)
        {
            if (currentAssay.Measurements != null)
            {
                return currentAssay.Measurements.Any((matrix) => string.IsNullOrWhiteSpace(matrix.Id));
            }
            return true;
        }

        private Matrix[] GetMatricesFromSections(assaySection[] sections)
        {
            assaySectionRawDataEditBox found;
            // With no sections, or with no section whose id is 5, the edit box held by
            // RawDataEditBoxHolder is used instead.
            if (sections == null)
            {
                found = RawDataEditBoxHolder.RawDataEditBox;
            }
            else
            {
                assaySection rawDataSection = sections.FirstOrDefault((section) => section.id == (assaySectionID)5);
                if (rawDataSection == null)
                {
                    found = RawDataEditBoxHolder.RawDataEditBox;
                }
                else
                {
                    found = rawDataSection.RawDataEditBox;
                }
            }
            assaySectionRawDataEditBox editBox = found;
            // A missing edit box or an unset template yields null, so that MigrateMeasurements
            // tries the next source.
            if (editBox == null || !editBox.RegExpTemplateSpecified)
            {
                return null;
            }
            return CreateRawMatrices(editBox.RegExpTemplate).ToArray();
        }

        /// <summary>
        /// This is an iterator, so the matrices, and the exception for an unsupported template,
        /// only appear when the sequence is enumerated, here by ToArray. Templates 0 and 1 give one
        /// endpoint matrix, 4 and 5 give one field matrix, and 2 and 3 give endpoint matrices Raw1
        /// and Raw2.
        /// </summary>
        private IEnumerable<Matrix> CreateRawMatrices(assaySectionRawDataEditBoxRegExpTemplate template)
        {
            switch (template)
            {
                default:
                    throw new AssayDataInvalidException(string.Format("{0} is not supported.", template), ExceptionHolder.LastException);
                case (assaySectionRawDataEditBoxRegExpTemplate)0:
                case (assaySectionRawDataEditBoxRegExpTemplate)1:
                    yield return new Matrix
                    {
                        Id = "Raw1",
                        Type = MatrixType.Endpoint
                    };
                    break;
                case (assaySectionRawDataEditBoxRegExpTemplate)4:
                case (assaySectionRawDataEditBoxRegExpTemplate)5:
                    yield return new Matrix
                    {
                        Id = "Raw1",
                        Type = MatrixType.Field
                    };
                    break;
                case (assaySectionRawDataEditBoxRegExpTemplate)2:
                case (assaySectionRawDataEditBoxRegExpTemplate)3:
                    yield return new Matrix
                    {
                        Id = "Raw1",
                        Type = MatrixType.Endpoint
                    };
                    yield return new Matrix
                    {
                        Id = "Raw2",
                        Type = MatrixType.Endpoint
                    };
                    break;
            }
        }

        private Matrix[] NameMeasurements(Matrix[] measurements)
        {
            if (measurements == null || !measurements.Any())
            {
                return null;
            }
            // Matrices that are neither numeric nor field do not reach the result; numeric
            // matrices come first, then field matrices.
            Matrix[] numericMatrices = measurements.Where((matrix) => matrix.IsNumeric()).ToArray();
            Matrix[] fieldMatrices = measurements.Where((matrix) => matrix.IsField()).ToArray();
            // The index passed to EnsureMatrixId is the position within each group, so numbering
            // restarts for field matrices: two unnamed numeric matrices get suffixes 1 and 2, and
            // one unnamed field matrix gets 1.
            var result = numericMatrices.Select(EnsureMatrixId);
            if (fieldMatrices.Any())
            {
                result = result.Union(fieldMatrices.Select(EnsureMatrixId));
            }
            return result.ToArray();
        }

        /// <summary>
        /// An existing id is kept as it is; a blank id becomes the name from GetAssayMatrixTypeName
        /// followed by the 1-based index.
        /// </summary>
        private Matrix EnsureMatrixId(Matrix matrix, int index)
        {
            if (!string.IsNullOrWhiteSpace(matrix.Id))
            {
                return matrix;
            }
            matrix.Id = string.Format("{0}{1}", matrix.GetAssayMatrixTypeName(), index + 1);
            return matrix;
        }

        private void MigrateRawMatrixReferences(assay currentAssay, MatrixTransformAnalysis analysis)
        {
            // Only assays for which GetIsMTA is true have their plug-in configuration rewritten.
            if (!currentAssay.GetIsMTA())
            {
                return;
            }
            SupportedMeasurements supported = new SupportedMeasurements(currentAssay, MatrixTransformAnalysisHolder.CurrentAnalysis);
            if (supported.Matrices.Any())
            {
                // If the first supported matrix already has the same id as the analysis's first
                // raw matrix, the configuration already names it, so nothing is rewritten.
                if (supported.Matrices[0].Id == analysis.Raw[0].Id)
                {
                    return;
                }
                // Quoting both ids means the replace matches only whole quoted values: with ids A
                // and B, every "A" in the configuration XML becomes "B", while "A2" is left alone.
                string oldReference = "\"" + analysis.Raw[0].Id + "\"";
                string newReference = "\"" + supported.Matrices[0].Id + "\"";
                XmlElement configuration = currentAssay.PlugIn.Any;
                configuration.InnerXml = configuration.InnerXml.Replace(oldReference, newReference);
            }
        }
    }
#pragma warning restore
}
