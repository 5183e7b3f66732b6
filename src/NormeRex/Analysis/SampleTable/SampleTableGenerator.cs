/*
 * Declares the contracts for filling a sample table. A factory turns each column definition and
 * container index into a builder, which supplies the header and one cell per sample. Samples
 * expose their positions, and a matrix function maps a sample's position values to a new array.
 */
using System.Collections.Generic;

using NormeRex.Analysis.CellEvaluation;
using NormeRex.Data.Analysis;
using NormeRex.Data.Layout;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.Analysis.Transforms;
using NormeRex.Types;


namespace NormeRex.Analysis.SampleTable
{
    public interface IColumnBuilder
    {
        SampleTableData.Header GetHeader();

        CellProperties BuildCell(ISampleReference sample);
    }
    
    public interface IColumnBuilderFactory
    {
        IColumnBuilder Build(SampleTableColumnBase column, int zContainerIndex);
    }

    public interface IPositionReference
    {
        int ZPositionIndex { get; }

        /// <summary>
        /// Nullable, so a position can exist without a container index.
        /// </summary>
        int? ZContainerIndex { get; }


        /// <summary>
        /// The nullable result lets an implementation report that the key has no fixed value.
        /// </summary>
        double? GetFixedValue(string key);
    }
    public interface IPositionValue
    {
        double Value { get; }

        bool IsFlagged { get; }
    }
    public interface ISampleReference 
    { 
        LayoutDetails.SampleInfo Sample { get; }
        
        IReadOnlyList<IPositionReference> Positions { get; } 
        
        string Name { get; }
        
        string Color { get; }

        double Parameter { get; } 
    }

    public interface ISampleValues : IReadOnlyCollection<IPositionValue>
    { 
        double Parameter { get; }
    }

    public delegate IPositionValue[] MatrixFunction(ISampleValues values);
}
