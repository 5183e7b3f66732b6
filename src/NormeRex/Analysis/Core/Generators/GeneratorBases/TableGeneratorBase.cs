/*
 * Holds the thumb-plot item that supplies the table's settings and identifier. It also fixes the
 * height and width limits and defaults used when copying those settings. Each subclass decides
 * which matrices it includes.
 */
using NormeRex.PlugIns;
using NormeRex.Data.Xml;

#nullable enable
namespace NormeRex.Analysis.Core.Generators.GeneratorBases
{
	public abstract partial class TableGeneratorBase : ReportItemGeneratorBase
	{
		private readonly ThumbPlotItemBase ThumbPlotItem;
		private const int MinPlotHeight = 20;
		private const int MaxPlotHeight = 450;
		private const int DefaultPlotHeight = 40;
		private const int MinPlotWidth = 20;
		private const int MaxPlotWidth = 1600;
		private const int DefaultPlotWidth = 40;

		protected TableGeneratorBase(IGeneratorContext generatorContext, ThumbPlotItemBase thumbPlotItem, bool evaluateIfExcluded) : base(generatorContext, thumbPlotItem, evaluateIfExcluded)
		{
			ThumbPlotItem = thumbPlotItem;
		}

		protected string? Id => ThumbPlotItem.Id;

		/// <summary>
		/// Called only for matrices whose type IsMatrixTypeIncluded already accepted.
		/// </summary>
		protected abstract bool IsMatrixIncluded(IMatrixFacade matrix);
	}
}
