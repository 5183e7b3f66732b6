/*
 * Functions for the expression engine that return the values of measured points as one list,
 * joined with the locale's list separator. Each public function chooses a parser that turns its
 * numeric arguments into 1-based type, group, replicate, position, matrix and container numbers,
 * converts these to 0-based indices and resolves them to positions. The parsers look for a 2D
 * matrix before a 1D one. GetPointValues then flattens the positions into points, drops points
 * with no value or a flag set, and reads X or Y from each remaining point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    /// <summary>
    /// Context, NumericData, Layout and LayoutReader come from ReaderFunctionBase; every lookup
    /// here reads from them.
    /// </summary>
    class PositionFunctions : ReaderFunctionBase
    {
        public PositionFunctions( IFunctionContext context )
            : base( context )
        { }

        public string PosValueByIndex( string arguments )
        {
            // Uses the same parser and Y accessor as PosYValuesByIndex, so the two functions
            // return the same result for the same arguments.
            return GetPointValues( arguments, ParsePositionsForGetPxYXValuesByIndex, GetYValue, "PosValueByIndex" );
        }

        public string PosValueByIndexOrDefault( string arguments )
        {
            // Takes two to four numbers: the 1-based position index, the fallback value, and
            // optionally the matrix and the container.
            var parsedArgs = Context.Parser.ParseNumeric( arguments, "PosValueByIndexOrDefault", 2, 4 );

            double index = parsedArgs[0];
            double defaultValue = parsedArgs[1];
            double matrix = ( parsedArgs.Length > 2 ? parsedArgs[2] : DefaultIndexes.UMatrixIndex );
            double container = ( parsedArgs.Length <= 3 ? DefaultIndexes.UContainerIndex : parsedArgs[3] );

            // Casting truncates and then converts to 0-based, so an argument of 2.7 gives index 1
            // and an argument of 0 gives -1.
            var idx = (int)index - 1;
            var matrixIndex = (int)matrix - 1;
            var containerIndex = (int)container - 1;

            // The matrix is resolved before the range check, so a bad matrix or container is not
            // replaced by the default.
            var mtrx = GetMatrix( containerIndex, matrixIndex );
            // An out-of-range position returns the formatted default instead of an error; for
            // example, index 0 gives idx -1 and the default is returned.
            if ( idx < 0 || idx >= mtrx.NumPositions )
            {
                return Context.Formatter.Format( defaultValue );
            }

            // Goes through the same flattening path as the list functions, so a point with no
            // value or a flag set gives an empty string here, not the default.
            return GetPointValues( new IPosition[] { GetPosition( mtrx, idx ) }, GetYValue );
        }

        public string PosValueBySampleReplicate( string arguments )
        {
            return GetPointValues( arguments, ParsePositionsForGetPxYXValuesBySampleReplicate, GetYValue, "PosValueBySampleReplicate" );
        }

        public string PosXValuesByIndex( string arguments )
        {
            return GetPointValues( arguments, ParsePositionsForGetPxYXValuesByIndex, GetXValue, "PosXValuesByIndex" );
        }

        public string PosYValuesByIndex( string arguments )
        {
            return GetPointValues( arguments, ParsePositionsForGetPxYXValuesByIndex, GetYValue, "PosYValuesByIndex" );
        }

        public string PosYValuesByGroup( string arguments )
        {
            return GetPointValues( arguments, ParsePositionsForGetPxYXValuesByGrpTyp, GetYValue, "PosYValuesByGroup" );
        }

        public string PosYValuesByType( string arguments )
        {
            return GetPointValues( arguments, ParsePositionsForGetPxYXValuesByType, GetYValue, "PosYValuesByType" );
        }

        public string PosYValuesAll( string arguments )
        {
            return GetPointValues( arguments, ParsePositionsForGetPosYXValuesAll, GetYValue, "PosYValuesAll" );
        }

        /// <summary>
        /// The function name is passed to the parser so that argument and calculation errors can
        /// name the function that was called.
        /// </summary>
        private string GetPointValues( string arguments, Func<string, string, IEnumerable<IPosition>> parsePoints, Func<PointBase, int, double> axisValueAccessor, string functionName )
        {
            var points = parsePoints( arguments, functionName );

            return GetPointValues( points, axisValueAccessor );
        }

        private string GetPointValues( IEnumerable<IPosition> positions, Func<PointBase, int, double> axisValueAccessor )
        {
            // The SelectMany index j counts across the points of all positions and is assigned
            // before filtering. With two positions of three points each, the second position's 1D
            // points get X values 4, 5 and 6, even if earlier points were dropped.
            var array = positions.SelectMany( pos => pos.AsEnumerable() ).SelectMany( ( pt, j ) => PointAccessor( pt, j, axisValueAccessor ) ).ToArray();
            // When no point passes the filter, the join returns an empty string.
            return string.Join( Context.Locale.ListSeparator, array );
        }

        /// <summary>
        /// A 1D point has no X coordinate, so its 1-based place in the flattened sequence is used
        /// instead; a 2D point gives its stored X.
        /// </summary>
        private double GetXValue( PointBase p, int i )
        {
            var p1 = p as Point1D<double>;
            if ( p1 != null ) return i + 1;

            var p2 = p as Point2D<double>;
            if ( p2 != null ) return p2.X;

            throw new NotSupportedException( "This point type is not supported." );
        }

        private double GetYValue( PointBase p, int i )
        {
            var p1 = p as Point1D<double>;
            if ( p1 != null ) return p1.Value;

            var p2 = p as Point2D<double>;
            if ( p2 != null ) return p2.Y;

            throw new NotSupportedException( "This point type is not supported." );
        }

        /// <summary>
        /// Returns zero or one values, so the outer SelectMany drops missing or flagged points
        /// without leaving gaps in the list.
        /// </summary>
        private IEnumerable<double> PointAccessor<TPoint>( TPoint p, int i, Func<TPoint, int, double> axisValueAccessor ) where TPoint : PointBase
        {
            if ( p == null ) throw new ArgumentNullException( nameof( p ) );
            if ( axisValueAccessor == null ) throw new ArgumentNullException( nameof( axisValueAccessor ) );

            if ( p.HasValue == false || p.IsFlagged )
                return Enumerable.Empty<double>();

            return new double[]
                {
                    axisValueAccessor( p, i )
                };
        }

        private IEnumerable<IPosition> ParsePositionsForGetPosYXValuesAll( string arguments, string functionName )
        {
            // Takes zero to two numbers: the matrix, then the container, each 1-based and
            // defaulted when absent.
            var parsedArgs = Context.Parser.ParseNumeric( arguments, functionName, 0, 2 );

            var matrix = (parsedArgs.Length == 0 ? DefaultIndexes.UMatrixIndex : parsedArgs[0]);
            var container = (parsedArgs.Length > 1 ? parsedArgs[1] : DefaultIndexes.UContainerIndex);

            var containerIndex = (int)container - 1;
            var matrixIndex = (int)matrix - 1;

            // A 2D matrix takes priority; the 1D matrix is tried only when no 2D matrix exists at
            // these indices.
            var mtrx2D = DataAccessHelpers.GetMatrix2D( NumericData, containerIndex, matrixIndex );
            if ( mtrx2D != null )
                return mtrx2D.AsEnumerable();

            var mtrx1D = DataAccessHelpers.GetMatrix1D( NumericData, containerIndex, matrixIndex );
            if ( mtrx1D != null )
                return mtrx1D.AsEnumerable();

            // Reached only when neither kind of matrix exists.
            throw new NormeRex.PlugIns.Expressions.CalculationException( functionName, "The specified selection yielded no results." );
        }

        private IEnumerable<IPosition> ParsePositionsForGetPxYXValuesByType( string arguments, string functionName )
        {
            // The first argument is the sample type id and is required; the matrix and container
            // are optional.
            var parsedArgs = Context.Parser.ParseNumeric( arguments, functionName, 1, 3 );

            var typ = (int)parsedArgs[0];
            var matrix = (parsedArgs.Length <= 1 ? DefaultIndexes.UMatrixIndex : parsedArgs[1]);
            var container = (parsedArgs.Length > 2 ? parsedArgs[2] : DefaultIndexes.UContainerIndex);

            var containerIndex = (int)container - 1;
            var matrixIndex = (int)matrix - 1;

            // The layout returns 1-based position ids, and the Select below subtracts 1. The
            // Select is lazy, so each GetPosition call runs only when GetPointValues enumerates
            // the result.
            var positions = Layout.GetCorrespondingContainer( containerIndex ).GetPositionIdsByType( typ );

            var mtrx2D = DataAccessHelpers.GetMatrix2D( NumericData, containerIndex, matrixIndex );
            if ( mtrx2D != null )
                return positions.Select( pos => DataAccessHelpers.GetPosition<Position2D<double>, Matrix2D<double>, double>( mtrx2D, (int)pos - 1 ) );

            var mtrx1D = DataAccessHelpers.GetMatrix1D( NumericData, containerIndex, matrixIndex );
            if ( mtrx1D != null )
                return positions.Select( pos => DataAccessHelpers.GetPosition<Position1D<double>, Matrix1D<double>, double>( mtrx1D, (int)pos - 1 ) );

            throw new NormeRex.PlugIns.Expressions.CalculationException( functionName, "The specified selection yielded no results." );
        }

        private IEnumerable<IPosition> ParsePositionsForGetPxYXValuesByGrpTyp( string arguments, string functionName )
        {
            // Requires the sample type and the group, in that order; the matrix and container are
            // optional.
            var parsedArgs = Context.Parser.ParseNumeric( arguments, functionName, 2, 4 );

            var sampleType = (int)parsedArgs[0];
            var group = (int)parsedArgs[1];
            var matrix = (parsedArgs.Length <= 2 ? DefaultIndexes.UMatrixIndex : parsedArgs[2]);
            var container = (parsedArgs.Length > 3 ? parsedArgs[3] : DefaultIndexes.UContainerIndex);

            var containerIndex = (int)container - 1;
            var matrixIndex = (int)matrix - 1;

            // SampleInfo pairs the type with the group, so only positions that match both are
            // returned.
            var positions = Layout
                                 .GetCorrespondingContainer( containerIndex )
                                 .GetPositionIdsByTypeAndGroup( new SampleInfo( sampleType, group ) );

            var mtrx2D = DataAccessHelpers.GetMatrix2D( NumericData, containerIndex, matrixIndex );
            if ( mtrx2D != null )
                return positions.Select( pos => DataAccessHelpers.GetPosition<Position2D<double>, Matrix2D<double>, double>( mtrx2D, (int)pos - 1 ) );

            var mtrx1D = DataAccessHelpers.GetMatrix1D( NumericData, containerIndex, matrixIndex );
            if ( mtrx1D != null )
                return positions.Select( pos => DataAccessHelpers.GetPosition<Position1D<double>, Matrix1D<double>, double>( mtrx1D, (int)pos - 1 ) );

            throw new NormeRex.PlugIns.Expressions.CalculationException( functionName, "The specified selection yielded no results." );
        }

        private IEnumerable<IPosition> ParsePositionsForGetPxYXValuesByIndex( string arguments, string functionName )
        {
            // The arguments fill position, matrix and container in that order. A container can
            // therefore be given only together with explicit position and matrix values.
            var parsedArgs = Context.Parser.ParseNumeric( arguments, functionName, 0, 3 );

            var position = (parsedArgs.Length == 0 ? DefaultIndexes.UPositionIndex : parsedArgs[0]);
            var matrix = (parsedArgs.Length <= 1 ? DefaultIndexes.UMatrixIndex : parsedArgs[1]);
            var container = (parsedArgs.Length > 2 ? parsedArgs[2] : DefaultIndexes.UContainerIndex);

            var containerIndex = (int)container - 1;
            var matrixIndex = (int)matrix - 1;
            var positionIndex = (int)position - 1;

            return GetPositions( containerIndex, matrixIndex, positionIndex );
        }

        private IEnumerable<IPosition> ParsePositionsForGetPxYXValuesBySampleReplicate( string arguments, string functionName )
        {
            // Requires the type, group and replicate, each checked below to be at least 1; the
            // matrix and container are optional.
            var parsedArgs = Context.Parser.ParseNumeric( arguments, functionName, 3, 5 );
            var sampleType = (int)parsedArgs[0];
            if ( sampleType <= 0 )
            {
                throw new FunctionArgumentException( functionName, 0,
                                                     $"SampleTypeName \"{sampleType}\" is invalid." );
            }

            var group = (int)parsedArgs[1];
            if ( group <= 0 )
            {
                throw new FunctionArgumentException( functionName, 1, "GroupNum index must be greater than 0." );
            }

            var replicate = (int)parsedArgs[2];
            if ( replicate <= 0 )
            {
                throw new FunctionArgumentException( functionName, 2,
                                                     "ReplicateNum index must be greater than 0" );
            }

            var matrix = parsedArgs.Length <= 3 ? DefaultIndexes.UMatrixIndex : (int)parsedArgs[3];
            var container = parsedArgs.Length <= 4 ? DefaultIndexes.UContainerIndex : (int)parsedArgs[4];

            // The type name is used only in error messages. If the layout has no such type, the
            // name is empty and the message shows only the group number.
            var sampleTypeInfo = Layout?.SampleTypes?.FirstOrDefault( t => t.Id.Equals( sampleType ) );
            var sampleTypeName = sampleTypeInfo?.Name;

            var typeName = $"{sampleTypeName}{group}";
            // LayoutReader.GetContainer is given the 1-based container number, while the matrix
            // lookup further down uses the 0-based index. The matches keep IndexedPositions order,
            // and replicate n picks the nth match.
            var idxPositions = LayoutReader.GetContainer( container, functionName ).IndexedPositions().Where( p => p.TypeId.Equals( sampleType ) && p.Group.Equals( group ) ).ToArray();

            if ( idxPositions.Any() == false )
            {
                var msg = $"GroupNum is out of range (there is no {typeName} on this layout).";
                throw new NormeRex.PlugIns.Expressions.CalculationException( functionName, msg );
            }

            // For example, with three matching positions, replicate 4 fails with the message
            // "valid range is 1->3".
            if ( idxPositions.Length < replicate )
            {
                var msg = $"ReplicateNum is out of range (valid range is 1->{idxPositions.Length} for {typeName}).";
                throw new NormeRex.PlugIns.Expressions.CalculationException( functionName, msg );
            }

            var containerIndex = container - 1;
            var matrixIndex = matrix - 1;
            // Index is the 1-based layout index of the chosen position. If replicate 2 selects a
            // position whose Index is 7, the position index is 6.
            var positionIndex = (int)idxPositions[replicate - 1].Index - 1;

            return GetPositions( containerIndex, matrixIndex, positionIndex );
        }

        /// <summary>
        /// Resolves a matrix through the shared IMatrix interface, without the 2D/1D split used by
        /// the parsers.
        /// </summary>
        private IMatrix<double> GetMatrix( int containerIndex, int matrixIndex )
        {
            return DataAccessHelpers.GetMatrix<IMatrix<double>, double>( NumericData, containerIndex, matrixIndex );
        }

        private IPosition GetPosition( IMatrix<double> mtrx, int positionIndex )
        {
            return DataAccessHelpers.GetPosition<IPosition, IMatrix<double>, double>( mtrx, positionIndex );
        }

        /// <summary>
        /// This iterator yields the 2D position and also the 1D position if both matrices exist. If
        /// neither exists, it yields nothing, and the caller returns an empty string instead of
        /// throwing. No lookup runs until the result is enumerated.
        /// </summary>
        private IEnumerable<IPosition> GetPositions( int containerIndex, int matrixIndex, int positionIndex )
        {
            var mtrx2D = DataAccessHelpers.GetMatrix2D( NumericData, containerIndex, matrixIndex );
            if ( mtrx2D != null )
                yield return DataAccessHelpers.GetPosition<Position2D<double>, Matrix2D<double>, double>( mtrx2D, positionIndex );

            var mtrx1D = DataAccessHelpers.GetMatrix1D( NumericData, containerIndex, matrixIndex );
            if ( mtrx1D != null )
                yield return DataAccessHelpers.GetPosition<Position1D<double>, Matrix1D<double>, double>( mtrx1D, positionIndex );
        }
    }
}
