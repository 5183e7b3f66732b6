/*
 * Base class for expression functions that read protocol data through an IFunctionContext. Each
 * data property re-reads Context.Protocol on every access, so it reflects whatever protocol the
 * context currently exposes. The Validate methods check user-supplied one-based indexes and either
 * return them unchanged or throw UserFriendlyMessageException. RequireLayout and
 * RequirePositionNumber stop evaluation when there is no layout or no current position, and
 * RequireLayoutAndPosition runs both checks.
 */
namespace App.Expressions
{
    using NormeRex.Data;
    using NormeRex.Data.Helpers;
    using NormeRex.Data.Layout;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Expressions;
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;

    internal abstract class ExpressionFunctionBase2
    {
        private readonly IFunctionContext context;

        protected ExpressionFunctionBase2(IFunctionContext context)
        {
            // A null context is rejected here, so the properties below can dereference Context
            // without checks.
            this.context = context ?? throw new ArgumentNullException(nameof(context));
        }

        protected IFunctionContext Context
        {
            get
            {
                return this.context;
            }
        }

        protected Layout Layout
        {
            get
            {
                return this.Protocol.Layout;
            }
        }

        protected Containers<double> NumericData
        {
            get
            {
                return this.Protocol.NumericData;
            }
        }

        protected FieldContainers FieldData
        {
            get
            {
                return this.Protocol.FieldData;
            }
        }

        protected SupportedMeasurements Measurements
        {
            get
            {
                return this.Protocol.Measurements;
            }
        }

        protected double DummyValue
        {
            get
            {
                return this.Protocol.DummyValue;
            }
        }

        private IProtocolContext Protocol
        {
            get
            {
                return this.Context.Protocol;
            }
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, and that name
        /// becomes the first argument of any CalculationException thrown below.
        /// </summary>
        public void RequireLayoutAndPosition([CallerMemberName] string propertyName = null)
        {
            // The layout is checked first, so when both the layout and the position are missing,
            // the missing layout is what gets reported.
            this.RequireLayout(propertyName);
            this.RequirePositionNumber(propertyName);
        }

        /// <summary>
        /// The valid range is 1 to NumContainers inclusive. For example, with 4 containers, 0 and 5
        /// throw and 4 is returned unchanged.
        /// </summary>
        protected int ValidateContainerIndex(int containerIndex)
        {
            if (containerIndex < 1 || containerIndex > this.NumericData.NumContainers)
            {
                throw new UserFriendlyMessageException(
                    string.Format("Container index {0} is out of range (valid range 1->{1}).",
                    containerIndex, NumericData.NumContainers));
            }

            return containerIndex;
        }

        /// <summary>
        /// matrixIdx is one-based, and -1 means it was not given. containerIdx is used directly as
        /// the indexer argument and is shown as containerIdx + 1 in messages, so it is zero-based.
        /// </summary>
        protected int ValidateContainerMatrixIndex(int matrixIdx, int containerIdx)
        {
            if(matrixIdx == -1)
            {
                throw new UserFriendlyMessageException("Matrix index is not specified.");
            }

            // A container with no matrices is reported as excluded before any range check is made.
            if (!this.NumericData[containerIdx].Any())
            {
                throw new UserFriendlyMessageException(
                    string.Format("Container {0} has been excluded from analysis.",
                    containerIdx + 1));
            }

            // The upper bound is the number of matrices in this particular container.
            if (matrixIdx < 1 || matrixIdx > this.NumericData[containerIdx].Count)
            {
                throw new UserFriendlyMessageException(
                    string.Format("Matrix index {0} is out of range (valid range 1->{1}).",
                    matrixIdx, this.NumericData.NumMatrices));
            }

            return matrixIdx;
        }

        /// <summary>
        /// Bounds are taken from FieldData.NumMatrices rather than the numeric containers.
        /// </summary>
        protected int ValidateNumericFieldMatrixIndex(int matrixIndex)
        {
            int numMatrices = this.FieldData.NumMatrices;
            if (matrixIndex < 1 || matrixIndex > numMatrices)
            {
                throw new UserFriendlyMessageException(
                    string.Format("Matrix index {0} is out of range (valid range 1->{1}).",
                    matrixIndex, numMatrices));
            }

            // The type check runs only when Measurements is present. The one-based index is
            // shifted to read FieldMatrices, so index 2 reads FieldMatrices[1].
            if (this.Measurements != null &&
                this.Measurements.FieldMatrices[matrixIndex-1].FieldType != MatrixFieldType.Numeric)
            {
                throw new UserFriendlyMessageException(
                    "Could not find numeric field matrix with \"" +
                    PositionHelpers.GetRowStringRepresentation(matrixIndex) + "\" index.");
            }

            return matrixIndex;
        }

        protected int ValidatePositionIndex(int positionIndex)
        {
            if (positionIndex < 1 || positionIndex > this.NumericData.NumPositions)
            {
                throw new UserFriendlyMessageException(
                    string.Format("Position index {0} is out of range (valid range 1->{1}).",
                    positionIndex, NumericData.NumPositions));
            }

            return positionIndex;
        }

        /// <summary>
        /// Returns info unchanged so calls can be written inline; the sample type id doubles as the
        /// first argument of the validation exception.
        /// </summary>
        protected SampleInfo ValidateSampleType(SampleInfo info)
        {
            if (this.Layout.GetSampleType(info.TypeId, false) == null)
            {
                throw new ExpressionValidationException(
                    string.Format("{0}", info.TypeId),
                    string.Format("There is no sample type with ID = {0} on layout.", info.TypeId));
            }

            return info;
        }

        /// <summary>
        /// Unlike the public guards, propertyName has no caller-name default here, so callers must
        /// pass it explicitly.
        /// </summary>
        protected void RequireLayout(string propertyName)
        {
            if (this.Layout == null)
            {
                throw new NormeRex.PlugIns.Expressions.CalculationException(
                    propertyName,
                    "There is no layout associated with this evaluation.");
            }
        }

        /// <summary>
        /// A UPositionIndex of 0 means no position context. Any other value passes, because no
        /// range check is done here.
        /// </summary>
        public void RequirePositionNumber([CallerMemberName] string propertyName = null)
        {
            if (this.Context.UPositionIndex == 0)
            {
                throw new NormeRex.PlugIns.Expressions.CalculationException(
                    propertyName,
                    "The position number context has not been specified.");
            }
        }
    }
}
