/*
 * Tracks the X range covered by the visible flagged line series of a tag and keeps two border
 * error-bar series in step with it. A recalculation runs once at construction and again after any
 * series changes visibility, with each change restarting a delayed operation. Every recalculation
 * runs on the dispatcher, sets the padded range, shows or hides both borders and raises
 * ConstraintsChanged.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using NormeRex;
using NormeRex.Desktop.AnalysisControls.Tags;
using SciChart.Charting.Model.DataSeries;

namespace Charting
{
	internal class BorderConstraintTracker
	{
        private DelayOperationEngine engine = new DelayOperationEngine(500);

		private Dispatcher dispatcher;

		public BorderConstraintTracker(ErrorBarSeries lowerBorder, ErrorBarSeries upperBorder, TagValue tag, Dispatcher dispatcher)
		{
			this.dispatcher = dispatcher;

			LowerBorder = lowerBorder;

			UpperBorder = upperBorder;

			Tag = tag;

			// The object overload forwards to the parameterless recalculation through the
			// dispatcher.
			engine.Elapsed += o => HandleMinMax(o);

			if (Tag != null)
			{
				HandleMinMax(null);
				foreach (var series in Tag.Series.OfType<FlaggedLineRenderableSeries>())
				{
					series.IsVisibleChanged += (o, e) => engine.Restart(null);
				}
			}
        }

		public event EventHandler ConstraintsChanged;
		private void FireChanged()
		{
			ConstraintsChanged?.Invoke(this, new EventArgs());
		}


		public ErrorBarSeries LowerBorder { get; set; }
		public ErrorBarSeries UpperBorder { get; set; }

		public TagValue Tag { get; set; }

		public double MinConstraint { get; set; }
		public double MaxConstraint { get; set; }

		private void HandleMinMax(object o)
		{
			// Invoke blocks until the recalculation has finished at Loaded priority.
			dispatcher.Invoke(DispatcherPriority.Loaded, new Action(HandleMinMax));
		}

		public bool Contains(ErrorBarSeries series)
		{
			if (LowerBorder == series || UpperBorder == series)
				return true;

			return false;
		}

		private void HandleMinMax()
		{
			// The cast requires double X and Y data.
			var xvalues = (from serie in Tag.Series.OfType<FlaggedLineRenderableSeries>()
						   where serie.DataSeries != null
						   where serie.IsVisible
						   from value in ((DataSeries<double, double>)serie.DataSeries).XValues
						   select value
						   ).ToList();

			if (xvalues.Any())
			{
				MinConstraint = xvalues.Min();
				MaxConstraint = xvalues.Max();

				// X values from 10 to 110 give a distance of 1, so the constraints become 9 and
				// 111.
				var distance = Math.Abs(MaxConstraint - MinConstraint) * 0.01;

				MinConstraint = MinConstraint - distance;
				MaxConstraint = MaxConstraint + distance;

				LowerBorder.IsVisible = true;
				UpperBorder.IsVisible = true;
			}
			else
			{
				// The constraints keep their previous values.
				LowerBorder.IsVisible = false;
				UpperBorder.IsVisible = false;
			}

			FireChanged();
		}
	}
}
