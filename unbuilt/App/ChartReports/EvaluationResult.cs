using System;
using NormeRex.AssayPackageManager;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Shared;

namespace App.ChartReports
{
    /// <summary>
    /// Represents an established report value for a given result file (protocol).
    /// </summary>
    internal class EvaluationResult
    {
        /// <summary>
        /// The constructor is private, so instances only come from CreateSuccess or CreateFailure,
        /// which keeps IsSuccess consistent with Result and the error message.
        /// </summary>
        private EvaluationResult()
        {
        }

        /// <summary>
        /// Gets the name of the file (protocol) evaluated.
        /// </summary>
        /// <value>
        /// The name of the file evaluated.
        /// </value>
        public string FileName { get; private set; }

        /// <summary>
        /// On error, the encountered error messages. (Else, <c>null</c>)
        /// </summary>
        /// <value>
        /// The evaluation error message.
        /// </value>
        public string EvaluationErrorMessage { get; private set; }

        /// <summary>
        /// On success, the established evaluation. (Else, <see cref="double.NaN"/>)
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public double Result { get; private set; }

        /// <summary>
        /// On success, the format used to render the result.
        /// </summary>
        /// <value>
        /// The numerical formatting of the result.
        /// </value>
        public QualityControlObservationNumericalFormatting NumericalFormatting { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the report value could be retrieved.
        /// </summary>
        /// <value>
        /// <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        public bool IsSuccess { get; private set; }

        /// <summary>
        /// Gets the file last write time.
        /// </summary>
        /// <value>
        /// The file last write time.
        /// </value>
        public DateTime FileLastWriteTime { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a highlight of the user's choosing.
        /// </summary>
        /// <value>
        /// <c>true</c> if highlight; otherwise, <c>false</c>.
        /// </value>
        public bool Highlight { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the current evaluator for the protocol.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is current; otherwise, <c>false</c>.
        /// </value>
        public bool IsCurrent { get; set; }

        /**************** Static Members ****************/

        /// <summary>
        /// Creates a successful instance of <see cref="EvaluationResult"/>.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="result">The result.</param>
        /// <param name="lastWriteTime">The last write time.</param>
        /// <param name="numericalFormatting">The number format.</param>
        /// <param name="isCurrent">Determines whether this entry is current</param>
        /// <returns></returns>
        public static EvaluationResult CreateSuccess(string fileName, double result, DateTime lastWriteTime, 
                                                     QualityControlObservationNumericalFormatting numericalFormatting, bool isCurrent = false)
        {
            // A null format is replaced by a new one, so every successful result carries a format
            // that has both its type and its precision set.
            if (numericalFormatting == null)
            {
                // The Specified flags are set along with the values, so a later reader of the
                // format sees them as given rather than as defaults.
                numericalFormatting = new QualityControlObservationNumericalFormatting()
                    {
                        TypeSpecified = true,
                        Type = QualityControlObservationNumericalFormattingType.Fixed,
                        PrecisionSpecified = true,
                        Precision = 6
                    };
            }
            else
            {
                // A supplied format is changed in place: the caller's object, which may be shared
                // by every file of the same observation, gets Fixed and 6 written into it.
                if (numericalFormatting.TypeSpecified == false)
                {
                    // TypeSpecified stays false here, so callers that check the flag still see the
                    // type as not given even though it now holds Fixed.
                    numericalFormatting.Type = QualityControlObservationNumericalFormattingType.Fixed;
                }
                if (numericalFormatting.PrecisionSpecified == false)
                {
                    // Six digits of precision is the same default that a null format gets, so both
                    // paths render alike, for example 1.5 as 1.500000.
                    numericalFormatting.Precision = 6;
                }
            }

            // Success always sets IsSuccess to true and leaves EvaluationErrorMessage null.
            return new  EvaluationResult()
            {
                FileName = fileName,
                Result = result,
                NumericalFormatting = numericalFormatting,
                IsSuccess = true,
                FileLastWriteTime = lastWriteTime,
                IsCurrent = isCurrent
            };
        }

        /// <summary>
        /// Creates a failed instance of <see cref="EvaluationResult"/>
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="errorMessage"></param>
        /// <param name="lastWriteTime">The last write time.</param>
        /// <param name="isCurrent">Determines whether this entry is the "current entry" for its protocol.</param>
        /// <returns></returns>
        public static EvaluationResult CreateFailure(string fileName, DateTime lastWriteTime, string errorMessage, bool isCurrent = false)
        {
            // A failure carries NaN as its result and no numerical format, so callers must check
            // IsSuccess before rendering Result.
            return new EvaluationResult
            {
                FileName = fileName,
                Result = double.NaN,
                IsSuccess = false,
                FileLastWriteTime = lastWriteTime,
                EvaluationErrorMessage = errorMessage,
                IsCurrent = isCurrent
            };
        }
    }
}
