/*
 * Answers which transforms and which matrices fit a matrix transform configuration, using the
 * static catalogue in TransformsInformation. A transform is relevant when all its input matrix
 * types are found among the raw matrix types plus the output types of the configured transforms.
 * The layout overloads also drop transforms that need more replicates than the largest sample
 * group in any container holds. For a chosen transform, the matrices it can read are the raw
 * matrices and the earlier transform outputs of a matching type. Lookups for a class name absent
 * from the catalogue throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Analysis.Expressions;
using NormeRex.CurveFits;
using NormeRex.CurveFits.Repository;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Result;
using NormeRex.Data.Xml;


namespace NormeRex.MatrixTransform.Analysis
{
    public class TransformRelevance
    {
        public static SupportedMeasurements GetSupportedMeasurements(MatrixTransformAnalysis config)
        {
            // The array has one slot per raw matrix, or none when config or its Raw is null, so
            // the early return below yields an empty result.
            SupportedMeasurements supportedMeasurements = new SupportedMeasurements(new assayMatrix[config?.Raw?.Length??0]);
            
            if (config?.Raw == null)
            {
                return supportedMeasurements;
            }

            for (int count = 0; count < supportedMeasurements.Matrices.Length; count++)
            {
                // GetMeasurementsMatrixId reads the array length, so a single raw matrix with id
                // "Raw1" is exposed as "Raw", while with two or more matrices it keeps "Raw1".
                var id = GetMeasurementsMatrixId(supportedMeasurements, config.Raw[count].Id);
                supportedMeasurements.Matrices[count] = new assayMatrix{Id = id, Name = id, Type = ToAssayMatrixType(config.Raw[count].Type)};
            }
            return supportedMeasurements;
        }

        public static string GetMeasurementsMatrixId(SupportedMeasurements supportedMeasurements, string id)
        {
            if (supportedMeasurements.Matrices.Length == 1 && id == "Raw1")
            {
                return "Raw";
            }
            return id;
        }

        public static IEnumerable<ClassName> GetAvailableTransforms()
        {
            return TransformInformation.TransformsInformation.DictionaryInfo.Keys;
        }

        public static bool IsTransformRelevantForConfiguration(ClassName transform, MatrixTransformAnalysis config)
        {
            return GetRelevantTransformsForConfiguration(config).Contains(transform);
        }
        
        public static bool IsTransformRelevantForConfiguration(ClassName transform, MatrixTransformAnalysis config, Layout layout)
        {
            var relTransforms = GetRelevantTransformsForConfiguration(config);
            var repCount = GetMaxReplicateCount(layout);

            // Relevant names come from Info, from which DictionaryInfo was built, so the indexer
            // finds each one.
            return relTransforms.Where(x => TransformInformation.TransformsInformation.DictionaryInfo[x].ReplicatesCount <= repCount).Contains(transform);
        }

        public static IEnumerable<ClassName> GetRelevantTransformsForConfiguration(MatrixTransformAnalysis config, Layout layout)
        {
            if (config == null)
            {
                return Enumerable.Empty<ClassName>();
            }

            var relTransforms = GetRelevantTransformsForConfiguration(config);
            var repCount = GetMaxReplicateCount(layout);

            // The Where is deferred, so the filter runs when the caller enumerates; a transform
            // needing 3 replicates is dropped when the largest group has 2.
            return relTransforms.Where(x => TransformInformation.TransformsInformation.DictionaryInfo[x].ReplicatesCount <= repCount);
        }

        public static IEnumerable<ClassName> GetRelevantTransformsForConfiguration(MatrixTransformAnalysis config)
        {
            // config and config.Raw must not be null here; repeated matrix types collapse into one
            // entry in the set.
            HashSet<assayMatrixType> matrixTypes = new HashSet<assayMatrixType>(config.Raw.Select(m => ToAssayMatrixType(m.Type)));

            // A configuration whose raw matrices are all of type Feature is treated as also
            // providing Measurement input.
            if (matrixTypes.Count == 1 && matrixTypes.First() == assayMatrixType.Feature)
            {
                matrixTypes.Add(assayMatrixType.Measurement);
            }

            if (config.Transforms?.Transform != null)
            {
                foreach (var transform in config.Transforms.Transform)
                {
                    // The outputs of every configured transform are added regardless of position,
                    // so a transform becomes relevant if any configured transform produces its
                    // input.
                    matrixTypes.UnionWith(GetOutputMatrixTypeForTransform(transform.ClassName));
                }
            }

            // A transform is kept when Except leaves nothing; for example, inputs {Measurement}
            // pass against {Feature, Measurement}, while inputs {Featuremap} do not.
            var relevantTransforms = TransformInformation.TransformsInformation.Info.Where(
                info => !info.InputMatrixTypes.Except(matrixTypes).Any()).Select(info => info.ClassName);

            return relevantTransforms;
        }

        public static IEnumerable<string> GetRelevantMatricesForTransform(MatrixTransformAnalysis config, int transformIndex)
        {
            // An index outside the transform array, or no transforms at all, gives an empty
            // sequence rather than an exception.
            if (config?.Transforms?.Transform == null || transformIndex < 0 || transformIndex >= config.Transforms.Transform.Length)
            {
                return Enumerable.Empty<string>();
            }

            ClassName transform = config.Transforms.Transform[transformIndex].ClassName;
            // Passing transformIndex as the count limits the outputs to transforms before this
            // one, so a transform never reads its own output or a later one.
            return GetRelevantMatricesForTransform(config, transform, transformIndex);
        }

        public static IEnumerable<string> GetRelevantMatricesForTransform(MatrixTransformAnalysis config, ClassName transform)
        {
            // Using the full length lets a transform not yet in the list read the output of every
            // configured transform; config.Transforms.Transform must be non-null here.
            return GetRelevantMatricesForTransform(config, transform, config.Transforms.Transform.Length);
        }

        private static IEnumerable<string> GetRelevantMatricesForTransform(MatrixTransformAnalysis config, ClassName transform, int transformCount)
        {
            if (config?.Raw == null)
            {
                return Enumerable.Empty<string>();
            }

            // A copy is taken so that adding Feature below does not alter the shared catalogue
            // list.
            List<assayMatrixType> inputMatrixType = new List<assayMatrixType>(GetInputMatrixTypeForTransform(transform));

            // Mirrors the rule in GetRelevantTransformsForConfiguration: a transform reading
            // Measurement may also take Feature matrices.
            if (inputMatrixType.Contains(assayMatrixType.Measurement) && !inputMatrixType.Contains(assayMatrixType.Feature))
            {
                inputMatrixType.Add(assayMatrixType.Feature);
            }

            var matrices = config.Raw.Where(raw => inputMatrixType.Contains(ToAssayMatrixType(raw.Type))).Select(raw => raw.Id).ToList();

            if (config.Transforms?.Transform != null)
            {
                // Each qualifying transform contributes the Id of its first output matrix, so
                // these outputs follow the raw ids in configuration order.
                matrices.AddRange(config.Transforms.Transform.Take(transformCount)
                    .Where(t => GetOutputMatrixTypeForTransform(t.ClassName).Any(ts => inputMatrixType.Contains(ts)))
                    .Select(t => t.Matrices.Output.First().Id));
            }

            return matrices;
        }

        private static int GetMaxReplicateCount(Layout layout)
        {
            int maxReplicateCount = 0;

            // Max over each group's position count and the running value keeps the largest; for
            // example, groups of 2 and 3 in container 0 and a group of 4 in container 1 give 4.
            // Concat keeps Max from failing on a container with no sample groups.
            for (int i = 0; i < layout.Containers.Count; ++i)
            {
                maxReplicateCount = layout.SampleGroups(i).Select(
                                sampleGroup => layout.Containers[i].GetPositionIdsByTypeAndGroup(sampleGroup).Count())
                                .Concat(new[] { maxReplicateCount })
                            .Max();
            }

            return maxReplicateCount;
        }

        public static assayMatrixType ToAssayMatrixType(MatrixTransformAnalysisMatrixType type)
        {
            switch (type)
            {
                case MatrixTransformAnalysisMatrixType.Unknown:
                    return assayMatrixType.Unknown;
                case MatrixTransformAnalysisMatrixType.Measurement:
                    return assayMatrixType.Measurement;
                case MatrixTransformAnalysisMatrixType.Feature:
                    return assayMatrixType.Feature;
                case MatrixTransformAnalysisMatrixType.Segmentation:
                    // Segmentation maps to Featuremap; any value not listed falls to Unknown.
                    return assayMatrixType.Featuremap;
                default:
                    return assayMatrixType.Unknown;
            }
        }

        public static List<assayMatrixType> GetInputMatrixTypeForTransform(ClassName transform)
        {
            if (TransformInformation.TransformsInformation.DictionaryInfo.ContainsKey(transform))
            {
                return TransformInformation.TransformsInformation.DictionaryInfo[transform].InputMatrixTypes;
            }

            throw new NotSupportedException(string.Format("{0} is not supported.", transform));
        }

        public static List<assayMatrixType> GetOutputMatrixTypeForTransform(ClassName transform)
        {
            if (TransformInformation.TransformsInformation.DictionaryInfo.ContainsKey(transform))
            {
                return TransformInformation.TransformsInformation.DictionaryInfo[transform].OutputMatrixTypes;
            }

            throw new NotSupportedException(string.Format("{0} is not supported.", transform));
        }

        /// <summary>
        /// Like the two lookups above, an unknown class name throws instead of returning false.
        /// </summary>
        public static bool IsAnalysisControlSupported(ClassName transform)
        {
            if (TransformInformation.TransformsInformation.DictionaryInfo.ContainsKey(transform))
            {
                return TransformInformation.TransformsInformation.DictionaryInfo[transform].IsAnalysisControlSupported;
            }

            throw new NotSupportedException(string.Format("{0} is not supported.", transform));
        }

        public static IEnumerable<ClassName> GetTransformWithAnalysisControlSupport()
        {
            return TransformInformation.TransformsInformation.DictionaryInfo.Where(x => x.Value.IsAnalysisControlSupported).Select(x => x.Key);
        }
    }
}
