/*
 * Outcome of validating a pad, with private setters. Success carries matrix and container counts,
 * dimensions and matrix data types, while failure carries only an error message. Both public
 * constructors route through one private constructor, so IsSuccess always matches which one was
 * called.
 */
using System.Collections.Generic;
using NormeRex.Data.Pmc;

namespace NormeRex.Data.Persistence.Models
{
    public class PadValidationResult
    {
        public bool IsSuccess { get; private set; }
        public int MatrixCount { get; private set; }
        public int ContainerCount { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public List<MatrixDataType> MatrixDataTypes { get; private set; }
        public string ErrorMessage { get; private set; }

        private PadValidationResult(bool success, int matrixCount, int containerCount,
            int width, int height, List<MatrixDataType> matrixDataTypes,
            string errorMessage)
        {
            IsSuccess = success;
            MatrixCount = matrixCount;
            ContainerCount = containerCount;
            Width = width;
            Height = height;
            MatrixDataTypes = matrixDataTypes;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Success form: ErrorMessage is left null.
        /// </summary>
        public PadValidationResult(int matrixCount, int containerCount,
            int width, int height, List<MatrixDataType> matrixDataTypes) 
                : this(true, matrixCount, containerCount, width, height,
                    matrixDataTypes, null)
        {

        }

        /// <summary>
        /// Failure form: counts and sizes are zero and MatrixDataTypes is null, so callers should
        /// check IsSuccess before reading them.
        /// </summary>
        public PadValidationResult(string errorMessage) 
            : this(false, default(int), default(int), default(int), default(int),
                  null, errorMessage)
        {

        }
    }
}
