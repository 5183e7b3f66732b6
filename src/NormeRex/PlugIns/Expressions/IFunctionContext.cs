using System.Collections.Generic;
using System.Xml.Linq;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Defines the arguments context of a <see cref="ContextualFunction"/>.
    /// </summary>
    public interface IFunctionContext
    {
        /// <summary>
        /// Gets the parser of the function context.
        /// </summary>
        IArgumentsParser Parser { get; }

        /// <summary>
        /// Gets the result formatter of the function context.
        /// </summary>
        IResultFormatter Formatter { get; }

        /// <summary>
        /// Gets the protocol context.
        /// </summary>
        IProtocolContext Protocol { get; }

        /// <summary>
        /// Gets the locale of the function context.
        /// </summary>
        ILocale Locale { get; }

        /// <summary>
        /// Gets the index of the current container on the U-axis.
        /// </summary>
        int UContainerIndex { get; }

        /// <summary>
        /// Gets the index of the current container on the Z-axis.
        /// </summary>
        int ZContainerIndex { get; }

        /// <summary>
        /// Gets the index of the current matrix on the U-axis.
        /// </summary>
        int UMatrixIndex { get; }

        /// <summary>
        /// Gets the index of the current matrix on the Z-axis.
        /// </summary>
        int ZMatrixIndex { get; }

        /// <summary>
        /// Gets the index of the U position.
        /// </summary>
        int UPositionIndex { get; }

        /// <summary>
        /// Gets the index of the Z position.
        /// </summary>
        int ZPositionIndex { get; }

        /// <summary>
        /// Gets a value indicating whether the field is numeric.
        /// </summary>
        bool IsFieldNumeric { get; }

        /// <summary>
        /// Gets the XML document of the current container or matrix being parsed.
        /// </summary>
        XDocument Xml { get; }

        /// <summary>
        /// Gets the XML documents of the containers or matrices in the protocol.
        /// </summary>
        IReadOnlyDictionary<string, XDocument> Xmls { get; }
    }
}
