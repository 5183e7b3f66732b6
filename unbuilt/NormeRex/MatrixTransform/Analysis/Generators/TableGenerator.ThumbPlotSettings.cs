/*
 * Copies thumbnail-plot scaling and size options from a table definition onto table settings,
 * substituting a default wherever the matching Specified flag is false. Both parameters are
 * dynamic, so every member name resolves at run time.
 */
using System;

using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.Analysis.Generators
{
    public partial class TableGenerator : IDisposable
    {
        void ApplyThumbPlotSettings(dynamic tableSettings, dynamic mtaTable)
        {
            // Unspecified maximum bounds default to FitToDataMax and minimum bounds to
            // FitToDataMin; the nullable cast gives both branches one common type.
            tableSettings.ThumbAutoScaleMaxX = mtaTable.ThumbAutoScaleMaxXSpecified ? (ThumbAutoScale?)mtaTable.ThumbAutoScaleMaxX : ThumbAutoScale.FitToDataMax;
            tableSettings.ThumbAutoScaleMaxY = mtaTable.ThumbAutoScaleMaxYSpecified ? (ThumbAutoScale?)mtaTable.ThumbAutoScaleMaxY : ThumbAutoScale.FitToDataMax;
            tableSettings.ThumbAutoScaleMinX = mtaTable.ThumbAutoScaleMinXSpecified ? (ThumbAutoScale?)mtaTable.ThumbAutoScaleMinX : ThumbAutoScale.FitToDataMin;
            tableSettings.ThumbAutoScaleMinY = mtaTable.ThumbAutoScaleMinYSpecified ? (ThumbAutoScale?)mtaTable.ThumbAutoScaleMinY : ThumbAutoScale.FitToDataMin;

            // Unspecified height and width each default to 40.
            tableSettings.ThumbPlotHeight = mtaTable.ThumbPlotHeightSpecified ? mtaTable.ThumbPlotHeight : 40;
            tableSettings.ThumbPlotWidth = mtaTable.ThumbPlotWidthSpecified ? mtaTable.ThumbPlotWidth : 40;
            // Explicit scale limits have no default and stay null when not specified.
            tableSettings.ThumbScaleMaxX = mtaTable.ThumbScaleMaxXSpecified ? mtaTable.ThumbScaleMaxX : null;
            tableSettings.ThumbScaleMaxY = mtaTable.ThumbScaleMaxYSpecified ? mtaTable.ThumbScaleMaxY : null;
            tableSettings.ThumbScaleMinX = mtaTable.ThumbScaleMinXSpecified ? mtaTable.ThumbScaleMinX : null;
            tableSettings.ThumbScaleMinY = mtaTable.ThumbScaleMinYSpecified ? mtaTable.ThumbScaleMinY : null;
        }
    }
}
