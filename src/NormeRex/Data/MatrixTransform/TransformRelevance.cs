using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Xml;

namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Relevance is decided by matrix type only: a transform is usable when every input type it
    /// needs is produced by a raw matrix or by an earlier transform in the sequence.
    /// </summary>
    public static class TransformRelevance
    {
        /// <summary>
        /// Enumerates the transforms from the specified count.
        /// </summary>
        /// <param name="config"> Config object. </param>
        /// <param name="count"> The count of transforms to return. If not specified, all transforms will be returned. </param>
        /// <returns> The transform instances. </returns>
        public static IEnumerable<Transform> EnumerateTransforms(this MatrixTransformAnalysis config, int count = -1)
        {
            // A config with no transform list yields an empty sequence instead of throwing, so
            // callers can run before any transforms are set up.
            if (config?.Transforms?.Transform == null)
            {
                return Enumerable.Empty<Transform>();
            }

            // Any negative count means "all". A count of 0 yields nothing, and a count of 2 yields
            // only the first two transforms, the ones before position 2.
            return count < 0 ? config.Transforms.Transform : config.Transforms.Transform.Take(count);
        }

        /// <summary>
        /// Gets all relevant transform information for the specified matrix transform configuration, limited to the specified index position.
        /// </summary>
        /// <param name="config"> Matrix transform config. </param>
        /// <param name="transformPosition"> Transform index to limit relevance information. If specified, any transforms past this index provided in the input, will be skipped. If not specified, all transforms within the config will be considered when computing relevance. </param>
        /// <returns>
        /// The transforms whose input matrix types are all available.
        /// </returns>
        public static IEnumerable<TransformsInformation.Transform> GetRelevantTransformsForConfiguration(MatrixTransformAnalysis config, int transformPosition = -1)
        {
            // Raw spectral and z-focus scan matrices count as kinetics here, and numeric field
            // matrices as endpoint, so they satisfy transforms that ask for those types.
            var matrixTypes = config.EnumerateMatrixRawTypes(); //We now have a list of all of our input type formats
            var transforms = config.EnumerateTransforms(transformPosition); //enumerate into the transforms
            // Throws NotSupportedException if any configured transform has a class name missing
            // from TransformsInformation.DictionaryInfo.
            var outMatrixTypes = transforms.SelectMany(t => TransformRelevance.GetOutputMatrixTypes(t.ClassName)); //select out the output matrix types of the transforms
            var transformMatrixTypes = matrixTypes.Union(outMatrixTypes).Distinct(); //combine the input types and transform types into a single distinct array
            // A transform with no input types passes this test, because an empty Except has
            // nothing left.
            return TransformsInformation.Info.Where(t => !t.InputMatrixTypes.Except(transformMatrixTypes).Any()); //select the transforms where we contain the CORRECT input matrix types
        }

        /// <summary>
        /// Enumerates the matrix raw types.
        /// </summary>
        /// <param name="config"> Config object. </param>
        /// <returns> The sequence of matrix raw types for the given config. </returns>
        public static IEnumerable<MatrixType> EnumerateMatrixRawTypes(this MatrixTransformAnalysis config)
        {
            return config.Raw.Select(m => TransformRelevance.GetRawMatrixAssayType(m));
        }

        /// <summary>
        /// Gets the matrix type for the output matrix of the transform.
        /// </summary>
        /// <param name="transform"> Transform. </param>
        /// <param name="zMatrixIndex"> Matrix index. </param>
        /// <returns> The output matrix type. </returns>
        /// <exception cref="System.NotSupportedException"> Thrown if the transform is not a supported transform type. </exception>
        public static MatrixType GetOutputMatrixType(this ClassName transform, int zMatrixIndex = 0)
        {
            var types = GetOutputMatrixTypes(transform);
            // Checked here so a bad index gives a message naming the transform instead of a bare
            // list indexing error.
            if (zMatrixIndex < 0 || zMatrixIndex >= types.Count)
            {
                throw new IndexOutOfRangeException($"The requested matrix index {zMatrixIndex} is not available for {transform} transform type.");
            }

            return types[zMatrixIndex];
        }

        /// <summary>
        /// Gets the matrix types for the output matrices of the transform.
        /// </summary>
        /// <param name="transform"> Transform. </param>
        /// <returns> The output matrix type. </returns>
        /// <exception cref="System.NotSupportedException"> Thrown if the transform is not a supported transform type. </exception>
        public static IReadOnlyList<MatrixType> GetOutputMatrixTypes(this ClassName transform)
        {
            if (!(TransformsInformation.DictionaryInfo.ContainsKey(transform)))
            {
                throw new NotSupportedException($"{transform} is not supported.");
            }

            return TransformsInformation.DictionaryInfo[transform].OutputMatrixTypes;
        }

        /// <summary>
        /// Gets the matrix type for the input matrix of the transform.
        /// </summary>
        /// <param name="transform"> Transform. </param>
        /// <param name="zMatrixIndex"> Matrix index. </param>
        /// <returns> The input matrix type. </returns>
        /// <exception cref="System.NotSupportedException"> Thrown if the transform is not a supported transform type. </exception>
        public static MatrixType GetInputMatrixTypeForTransform(this ClassName transform, int zMatrixIndex)
        {
            // No range check is made, so an index past the input list fails with the list's own
            // out-of-range exception.
            return GetInputMatrixTypeForTransform(transform)[zMatrixIndex];
        }

        /// <summary>
        /// Gets the matrix type for the input matrix of the transform.
        /// </summary>
        /// <param name="transform"> Transform. </param>
        /// <returns> The input matrix type. </returns>
        /// <exception cref="System.NotSupportedException"> Thrown if the transform is not a supported transform type. </exception>
        public static List<MatrixType> GetInputMatrixTypeForTransform(this ClassName transform)
        {
            if (!(TransformsInformation.DictionaryInfo.ContainsKey(transform)))
            {
                throw new NotSupportedException($"{transform} is not supported.");
            }

            return TransformsInformation.DictionaryInfo[transform].InputMatrixTypes;
        }

        /// <summary>
        /// Gets the relevant matrices for transform.
        /// </summary>
        /// <param name="config"> Config. </param>
        /// <param name="zTransformIndex"> Transform index. </param>
        /// <returns> An array of list of matrix names. If the transform does not exist for the specified index, an empty list is returned. </returns>
        public static IReadOnlyList<IReadOnlyList<string>> GetRelevantMatricesForTransform(this MatrixTransformAnalysis config, int zTransformIndex)
        {
            // Get the indexth transform from the config, if it exists, and get the relevant matrices
            if (config?.Transforms?.Transform == null || zTransformIndex < 0 || zTransformIndex >= config.Transforms.Transform.Length)
            {
                return Array.Empty<IReadOnlyList<string>>();
            }

            var transform = config.Transforms.Transform[zTransformIndex];
            // One list per input slot of the transform, in slot order. Each list holds the
            // matrices that can feed that slot.
            return transform.Matrices.Input.Select((_, i) => GetRelevantMatricesForTransform(config, transform.ClassName, zTransformIndex, i).ToArray()).ToArray();
        }

        /// <summary>
        /// Gets the relevant matrices for transform.
        /// </summary>
        /// <param name="config"> Config. </param>
        /// <param name="transform"> Transform. </param>
        /// <param name="zTransformPosition"> Transform position. This is the index of the transform when it is used in the matrix transform sequence. </param>
        /// <param name="matrixIndex"> Matrix index. </param>
        /// <returns> An array of matrix names. </returns>
        public static IEnumerable<string> GetRelevantMatricesForTransform(this MatrixTransformAnalysis config, ClassName transform, int zTransformPosition, int matrixIndex)
        {
            // Even with no raw matrices, a null Raw list ends the search, so outputs of earlier
            // transforms are not offered either.
            if (config?.Raw == null)
            {
                return Enumerable.Empty<string>();
            }

            var inTypes = TransformRelevance.GetMatrixTypesForTransform(transform, matrixIndex);

            List<string> retval = new List<string>();
            // Raw matrix names come first, then outputs of earlier transforms. Duplicate names are
            // not removed.
            retval.AddRange(TransformRelevance.GetRawMatrixNamesRelevantForMatrixType(config, inTypes));
            // Only transforms before zTransformPosition are searched, so a transform is never
            // offered its own output or the output of a later one.
            retval.AddRange(TransformRelevance.GetTransformMatrixNamesRelevantForMatrixType(config, zTransformPosition, inTypes));
            return retval;
        }

        /// <summary>
        /// Gets the matrix types for transform.
        /// </summary>
        /// <param name="transform"> Transform. </param>
        /// <param name="matrixIndex"> Matrix index. </param>
        /// <returns> An array of types of the matrices. </returns>
        private static IReadOnlyList<MatrixType> GetMatrixTypesForTransform(ClassName transform, int matrixIndex)
        {
            HashSet<MatrixType> types = new HashSet<MatrixType>();
            // The HashSet stops duplicates when the widening below adds a type that is already
            // present.
            types.Add(TransformRelevance.GetInputMatrixTypeForTransform(transform, matrixIndex));

            // process the "kinetics-like" type for spectral and zfocusscan inputs
            if (types.Contains(MatrixType.Endpoint))
            {
                // An endpoint input also accepts field matrices. Temperature fields are still
                // dropped in IsMatrixRelevant.
                types.Add(MatrixType.Field);
            }

            if (types.Contains(MatrixType.Kinetics))
            {
                // A kinetics input also accepts spectral and z-focus scan matrices. This matches
                // how GetRawMatrixAssayType maps those raw types to kinetics.
                types.Add(MatrixType.Spectral);
                types.Add(MatrixType.ZFocusScan);
            }

            return types.ToArray();
        }

        /// <summary>
        /// Gets the transform matrix names relevant for matrix type.
        /// </summary>
        /// <param name="config"> Config. </param>
        /// <param name="zTransformPosition"> Transform position. </param>
        /// <param name="matrixTypes"> Matrix type. </param>
        /// <returns> An array of matrix names. </returns>
        private static IEnumerable<string> GetTransformMatrixNamesRelevantForMatrixType(MatrixTransformAnalysis config, int zTransformPosition, IReadOnlyList<MatrixType> matrixTypes)
        {
            var transformOutputMatrices = config.EnumerateTransforms(zTransformPosition)
                                                .SelectMany(TransformRelevance.GetTypedTransformOutput)
                                                .Where(tob => matrixTypes.Contains(tob.MatrixType));

            // Returns output matrix Ids, in transform order and then output order.
            return transformOutputMatrices.Select(tob => tob.Matrix.Id);
        }

        /// <summary>
        /// Gets the raw matrix names relevant for matrix type.
        /// </summary>
        /// <param name="config"> Config. </param>
        /// <param name="matrixTypes"> Matrix types. </param>
        /// <returns> An array of matrix names. </returns>
        private static IEnumerable<string> GetRawMatrixNamesRelevantForMatrixType(MatrixTransformAnalysis config, IReadOnlyList<MatrixType> matrixTypes)
        {
            return config.Raw.Where(m => TransformRelevance.IsMatrixRelevant(m, matrixTypes)).Select(m => m.Id);
        }

        /// <summary>
        /// Determines whether the matrix is relevant for matrix types.
        /// </summary>
        /// <param name="m"> M. </param>
        /// <param name="matrixTypes"> Matrix types. </param>
        /// <returns>
        ///   <c> true </c> if [is matrix relevant] [the specified m]; otherwise, <c> false </c>.
        /// </returns>
        private static bool IsMatrixRelevant(RawMatrix m, IReadOnlyList<MatrixType> matrixTypes)
        {
            // Temperature field matrices are never offered as an input, whatever types are asked
            // for.
            if (m.Type == RawMatrixType.Field && m.FieldType == RawMatrixFieldType.Temperature)
            {
                return false;
            }

            // Unlike GetRawMatrixAssayType, this maps the raw type directly. Widening the
            // requested types is what lets spectral, z-focus scan and field matrices match.
            return matrixTypes.Contains(m.Type.ToAssayMatrixType());
        }

        /// <summary>
        /// Gets the assay matrix type of a raw matrix, treating spectral and z-focus scan matrices as kinetics and numeric field matrices as endpoint.
        /// </summary>
        /// <param name="m"> Raw matrix. </param>
        /// <returns> The assay matrix type. </returns>
        private static MatrixType GetRawMatrixAssayType(RawMatrix m)
        {
            var type = m.Type;
            switch (m.Type)
            {
                case RawMatrixType.Spectral:
                case RawMatrixType.ZFocusScan:
                    type = RawMatrixType.Kinetics;
                    break;
                case RawMatrixType.Field:
                    // Only numeric fields are treated as endpoint. Other field types keep the
                    // field type.
                    if (m.FieldType == RawMatrixFieldType.Numeric)
                    {
                        type = RawMatrixType.Endpoint;
                    }

                    break;
            }

            return type.ToAssayMatrixType();
        }

        public static IEnumerable<TypedTransformMatrix<OutputMatrix>> GetTypedTransformOutput(this Transform transform)
        {
            var outTypes = TransformRelevance.GetOutputMatrixTypes(transform.ClassName);
            for (int i = 0; i < transform.Matrices.Output.Length; i++)
            {
                var om = transform.Matrices.Output[i];
                // The output type is matched by position. A transform with more outputs than its
                // type list has entries throws when enumerated.
                var ot = outTypes[i];
                // Lazy iterator: it only throws, for an unknown class name or too many outputs,
                // once enumeration starts.
                yield return new TypedTransformMatrix<OutputMatrix>(om, ot);
            }
        }
    }
}
