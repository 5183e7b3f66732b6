/*
 * Turns plate quality-control statistics into a flat list of report elements for a Word-template
 * report. For each container and each matrix inside it, it picks one statistics entry and, when
 * that entry has the data the tables need, appends notes, thresholds, plate, position, column and
 * row tables, excluded positions and a heatmap, in that order. Each helper returns one or more
 * elements tagged with the container's sheet name, and every text element is built through
 * CreateTitle. The order of the calls in the loop sets the order in which the elements appear in
 * the report.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NormeRex.AnalysisPlugins.PlateQC.Models;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.AnalysisPlugins.PlateQC
{
	/// <summary>
	/// Contains methods to create <see cref="Report"/> for plate statistics.
	/// </summary>
	public static class ReportCreator
	{
		/// <summary>
		/// Header cells shared by every position table; the same instances are reused for each
		/// matrix rather than rebuilt.
		/// </summary>
		private static readonly TableHeaderCell[] differenceHeader = new TableHeaderCell[]
		{
			new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Pos."},
			new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Reading"},
			new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Difference"},
			new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Success"},
		};

		/// <summary>
		/// Creates the statistic report.
		/// </summary>
		/// <param name="reportData">The statistic report data.</param>
		/// <param name="containers">The plate containers.</param>
		/// <returns>The created report.</returns>
		public static Report CreateStatisticReport(
			IReadOnlyList<StatisticReportInfo> reportData,
			Containers<double> containers)
		{
			// Both inputs are dereferenced below, so null fails early here with the parameter
			// name.
			if (reportData == null)
			{
				throw new ArgumentNullException(nameof(reportData));
			}

			if (containers == null)
			{
				throw new ArgumentNullException(nameof(containers));
			}

			var items = new List<BaseReportElement>();

			// Sheet names are 1-based ("Plate 1" for index 0), while the statistics are matched
			// against the 0-based indexes i and j; all matrices of one container share the same
			// sheet name.
			for (var i = 0; i < containers.Count; i++)
			{
				var sheetName = $"Plate {i + 1}";
				for (var j = 0; j < containers[i].Count; j++)
				{
					// Of the entries for this container and matrix, the first one with a non-null
					// Difference is used, so other entries for the same pair are ignored; null
					// when there is none.
					var statisticsForMatrix = 
						reportData.Where(x => x.ZContainerNum == i && x.ZMatrixNum == j).FirstOrDefault(x => x?.Difference != null);

					// A matrix whose chosen entry lacks Difference, column, row or container
					// statistics contributes no elements at all, not even titles.
					if (statisticsForMatrix?.Difference == null ||
					    statisticsForMatrix.ColsStats == null ||
					    statisticsForMatrix.RowsStats == null ||
					    statisticsForMatrix.ContainerStats == null)
					{
						continue;
					}

					// Notes and thresholds come first because their helpers add their own titles;
					// the four analysis tables below each get a title added here.
					items.AddRange(CreateNotes(statisticsForMatrix, sheetName));
					items.AddRange(CreateThresholdsTable(statisticsForMatrix, sheetName));

					items.Add(CreateTitle("Plate Analysis", sheetName, "PlateAnalysisTitleText"));
					items.Add(CreatePlateAnalysisTable(statisticsForMatrix.ContainerStats, sheetName));

					items.Add(CreateTitle("Position Analysis", sheetName, "PositionsAnalysisTitleText"));
					items.Add(CreatePositionsAnalysisTable(statisticsForMatrix, sheetName));

					items.Add(CreateTitle("Column Analysis", sheetName, "ColumnAnalysisTitleText"));
					items.Add(CreateColumnAnalysisTable(statisticsForMatrix, sheetName));

					items.Add(CreateTitle("Row Analysis", sheetName, "RowAnalysisTitleText"));
					items.Add(CreateRowAnalysisTable(statisticsForMatrix, sheetName));

					// These helpers return zero or more elements; the excluded-positions part is
					// empty when there are no excluded positions.
					items.AddRange(CreateMemoAnalysisTable(statisticsForMatrix, sheetName));
					items.AddRange(CreateHeatmap(statisticsForMatrix, sheetName));
				}
			}

			// The report carries only the element list and the name of the Word template it is
			// meant to be rendered with.
			return new Report
			{
				Items = items.ToArray(),
				WordTemplate = "Template.docx"
			};
		}

		/// <summary>
		/// Returns an empty list when there are no notes; otherwise a bold title followed by one
		/// wrapped, non-bold text element per note line.
		/// </summary>
		private static List<BaseReportElement> CreateNotes(StatisticReportInfo statisticInfo, string sheetName)
		{
			var items = new List<BaseReportElement>();
			if (string.IsNullOrEmpty(statisticInfo.Notes))
			{
				return items;
			}

			items.Add(CreateTitle("Notes", sheetName, "NotesTitleText"));

			// Measured text wider than this many pixels is treated as wrapping over several lines.
			const int size = 384;
			var font = new Font("Arial", 10, FontStyle.Regular);
			// Splitting on '\n' and removing '\r' makes LF and CRLF input give the same lines; a
			// blank line still becomes its own (empty) note.
			var notes = statisticInfo.Notes.Split('\n')
				.Select(x => x.Replace("\r", ""))
				.ToList();

			var i = 1;
			foreach (var note in notes)
			{
				// The row height grows with the number of wrapped lines but shrinks per line:
				// width 300 gives 1 line and height 15; width 900 gives ceil(2.34)=3 lines and
				// 45-6=39; width 2000 gives 6 lines and 90-28=62.
				var textSize = TextRenderer.MeasureText(note, font);
				var cellNum = 1u;
				if (textSize.Width > size)
				{
					cellNum = (uint) Math.Ceiling(textSize.Width / (double) size);
				}
			
				var rowHeight = cellNum * 15;
				rowHeight -= cellNum <= 3 ? (cellNum - 1) * 3 : (cellNum + 1) * 4;
				// i++ numbers the ids Note1Text, Note2Text and so on; each note spans 6 merged
				// columns.
				items.Add(CreateTitle(note, sheetName, $"Note{i++}Text", false, mergeColumns: 6, rowHeight: rowHeight));
			}

			// Split always yields at least one string, so the last item is a note built by
			// CreateTitle and the cast to ReportText holds; only the last note gets spacing after
			// it.
			var lastNote = (ReportText) items.Last();
			lastNote.RowSpacingAfter = 2;
			lastNote.RowSpacingAfterSpecified = true;

			return items;
		}

		/// <summary>
		/// One row per Difference entry: position, reading, difference and a stock image; rows with
		/// an image other than NoImage are coloured red, the rest yellow.
		/// </summary>
		private static BaseReportElement CreatePositionsAnalysisTable(StatisticReportInfo statisticInfo, string sheetName)
		{
			return new GroupTable
			{
				AutoFit = AutoFitBehavior.AutoFitToWindow,
				AutoFitSpecified = true,
				GroupSeparatorStyle = LineStyle.Solid,
				GroupSeparatorStyleSpecified = true,
				RepOrientation = RepOrientation.Horizontal,
				RepOrientationSpecified = true,
				Id = "PositionAnalysisTable",
				RowSpacingBefore = 0,
				RowSpacingBeforeSpecified = true,
				SheetName = sheetName,
				Header = new TableHeader
				{
					Col = differenceHeader
				},
				Row = statisticInfo.Difference.Select(x => new TableRow
				{
					Col = new[]
					{
						new TableCell
						{
							Text = new[]
							{
								x.Well
							}
						},
						new TableCell
						{
							Text = new[]
							{
								x.Measurements
							}
						},
						new TableCell
						{
							Text = new[]
							{
								x.Difference,
							}
						},
						new TableCell
						{
							StockImage = new TableCellStockImage
							{
								Type = x.StockImage
							}
						}
					},
					BackColour = x.StockImage != StockImageType.NoImage ? Styles.RedTableRowBackColor : "Yellow"
				}).ToArray()
			};
		}

		/// <summary>
		/// One row per column-statistics entry, with the key printed as a number and the same red
		/// or yellow rule as the position table.
		/// </summary>
		private static BaseReportElement CreateColumnAnalysisTable(StatisticReportInfo statisticInfo, string sheetName)
		{
			return new GroupTable
			{
				AutoFit = AutoFitBehavior.AutoFitToWindow,
				AutoFitSpecified = true,
				GroupSeparatorStyle = LineStyle.Solid,
				GroupSeparatorStyleSpecified = true,
				RepOrientation = RepOrientation.Horizontal,
				RepOrientationSpecified = true,
				Id = "ColumnAnalysisTable",
				RowSpacingBefore = 0,
				RowSpacingBeforeSpecified = true,
				SheetName = sheetName,
				Header = new TableHeader
				{
					Col = new[]
					{
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Column"},
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Mean"},
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "%CV"},
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Success "},
					}
				},
				Row = statisticInfo.ColsStats.Select(x => new TableRow
				{
					Col = new[]
					{
						new TableCell
						{
							Text = new[]
							{
								x.Key.ToString()
							}
						},
						new TableCell
						{
							Text = new[]
							{
								x.Value.Mean
							}
						},
						new TableCell
						{
							Text = new[]
							{
								x.Value.Pcv
							}
						},
						new TableCell
						{
							StockImage = new TableCellStockImage
							{
								Type = x.Value.StockImage
							}
						}
					},
					BackColour = x.Value.StockImage != StockImageType.NoImage ? Styles.RedTableRowBackColor : "Yellow"
				}).ToArray()
			};
		}

		private static BaseReportElement CreateRowAnalysisTable(StatisticReportInfo statisticInfo, string sheetName)
		{
			return new GroupTable
			{
				AutoFit = AutoFitBehavior.AutoFitToWindow,
				AutoFitSpecified = true,
				GroupSeparatorStyle = LineStyle.Solid,
				GroupSeparatorStyleSpecified = true,
				RepOrientation = RepOrientation.Horizontal,
				RepOrientationSpecified = true,
				Id = "RowAnalysisTable",
				RowSpacingBefore = 0,
				RowSpacingBeforeSpecified = true,
				SheetName = sheetName,
				Header = new TableHeader
				{
					Col = new[]
					{
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Row"},
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Mean"},
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "%CV"},
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Success "},
					}
				},
				Row = statisticInfo.RowsStats.Select(x => new TableRow
				{
					Col = new[]
					{
						new TableCell
						{
							// The row key is turned into a letter by adding 64, so key 1 gives 'A'
							// and key 8 gives 'H'.
							Text = new[]
							{
								((char)(x.Key + 64)).ToString()
							}
						},
						new TableCell
						{
							Text = new[]
							{
								x.Value.Mean
							}
						},
						new TableCell
						{
							Text = new[]
							{
								x.Value.Pcv
							}
						},
						new TableCell
						{
							StockImage = new TableCellStockImage
							{
								Type = x.Value.StockImage
							}
						}
					},
					BackColour = x.Value.StockImage != StockImageType.NoImage ? Styles.RedTableRowBackColor : "Yellow"
				}).ToArray()
			};
		}

		/// <summary>
		/// Two fixed rows: Mean, whose success cell holds the text "(NA)" and which has no
		/// background colour, and %CV, which carries the stock image and the red or yellow colour.
		/// </summary>
		private static BaseReportElement CreatePlateAnalysisTable(SequenceStats containerStats, string sheetName)
		{
			return new GroupTable
			{
				AutoFit = AutoFitBehavior.AutoFitToWindow,
				AutoFitSpecified = true,
				GroupSeparatorStyle = LineStyle.Solid,
				GroupSeparatorStyleSpecified = true,
				RepOrientation = RepOrientation.Horizontal,
				RepOrientationSpecified = true,
				Id = "PlateAnalysisTable",
				RowSpacingBefore = 0,
				RowSpacingBeforeSpecified = true,
				SheetName = sheetName,
				Header = new TableHeader
				{
					Col = new[]
					{
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Property"},
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Value"},
						new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Success "},
					}
				},
				Row = new[]
				{
					new TableRow
					{
						Col = new[]
						{
							new TableCell
							{
								Text = new[]
								{
									"Mean"
								}
							},
							new TableCell
							{
								Text = new[]
								{
									containerStats.Mean
								}
							},
							new TableCell
							{
								Text = new[]
								{
									"(NA)"
								}
							}
						}
					},
					new TableRow
					{
						Col = new[]
						{
							new TableCell
							{
								Text = new[]
								{
									"%CV"
								}
							},
							new TableCell
							{
								Text = new[]
								{
									containerStats.Pcv
								}
							},
							new TableCell
							{
								StockImage = new TableCellStockImage
								{
									Type = containerStats.StockImage
								}
							}
						},
						BackColour = containerStats.StockImage != StockImageType.NoImage ? Styles.RedTableRowBackColor : "Yellow"
					}
				}
			};
		}

		/// <summary>
		/// Joins the excluded positions with commas; when the result is empty nothing is returned,
		/// not even the title.
		/// </summary>
		private static List<BaseReportElement> CreateMemoAnalysisTable(StatisticReportInfo statisticInfo, string sheetName)
		{
			const int maxLineLength = 40;
			var items = new List<BaseReportElement>();
			var positions = string.Join(",", statisticInfo.ExcludedPositions);
			if (string.IsNullOrEmpty(positions))
			{
				return items;
			}

			items.Add(CreateTitle("Excluded Positions", sheetName, "ExcludedPositionTitleText"));

			var lines = new List<string>();
			// Wraps the list at commas: each line is the first 40 characters cut just after their
			// last comma, and the rest continues after it. With ten entries like "A10," the first
			// 40 characters end on a comma, so the whole chunk becomes one line.
			while (positions.Length > maxLineLength)
			{
				var line = positions.Substring(0, maxLineLength);
				var separatorIndex = line.LastIndexOf(",", StringComparison.Ordinal);
				line = line.Substring(0, separatorIndex + 1);
				lines.Add(line);
				positions = positions.Substring(separatorIndex + 1);
			}

			// Whatever remains, 40 characters or fewer, is the last line.
			lines.Add(positions);

			// Each line becomes a non-bold text spanning 4 merged columns, with ids
			// ExcludedPositionsRow1Text, ExcludedPositionsRow2Text and so on.
			items.AddRange(lines.Select((x, index) => CreateTitle(x, sheetName, $"ExcludedPositionsRow{index + 1}Text", false, mergeColumns: 4)));
			return items;
		}

		/// <summary>
		/// A title followed by a two-column table with one row per threshold entry, whose value
		/// holds the limit name and number.
		/// </summary>
		private static List<BaseReportElement> CreateThresholdsTable(StatisticReportInfo statisticInfo, string sheetName)
		{
			return new List<BaseReportElement>
			{
				CreateTitle("Thresholds", sheetName, "ThresholdsTableTitleText"),
				new GroupTable
				{
					AutoFit = AutoFitBehavior.AutoFitToWindow,
					AutoFitSpecified = true,
					GroupSeparatorStyle = LineStyle.Solid,
					GroupSeparatorStyleSpecified = true,
					RepOrientation = RepOrientation.Horizontal,
					RepOrientationSpecified = true,
					Id = "LimitTable",
					RowSpacingBefore = 0,
					RowSpacingBeforeSpecified = true,
					SheetName = sheetName,
					Header = new TableHeader
					{
						Col = new[]
						{
							new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Limit"},
							new TableHeaderCell{AutoFit = true, AutoFitSpecified = true, Value = "Value"},
						}
					},
					Row = statisticInfo.ThresholdsStats.Select(x => new TableRow
					{
						Col = new[]
						{
							new TableCell
							{
								// The "#.##" format keeps at most two decimals and drops leading
								// and trailing zeros, so 3.14159 shows as 3.14 and 0.5 as .5.
								Text = new[]
								{
									x.Value.Key
								}
							},
							new TableCell
							{
								Text = new[]
								{
									x.Value.Value.ToString("#.##")
								}
							}
						}
					}).ToArray()
				}
			};
		}

		/// <summary>
		/// An iterator, so the title and the image are only created when the caller's AddRange
		/// enumerates them; the image paths are passed on unchanged.
		/// </summary>
		private static IEnumerable<BaseReportElement> CreateHeatmap(StatisticReportInfo statisticInfo, string sheetName)
		{
			yield return CreateTitle("Heatmap", sheetName, "HeatmapImageTitle");
			yield return new ReportImage
			{
				Id = "HeatmapImage",
				SourceBitmap = statisticInfo.HeatmapBitmapImagePath,
				SourceVector = statisticInfo.HeatmapVectorImagePath
			};
		}

		/// <summary>
		/// Shared builder for every text element; the defaults (bold, 3 merged columns, height 15,
		/// no spacing after) suit section titles, and every Specified flag is set so each property
		/// is emitted.
		/// </summary>
		private static BaseReportElement CreateTitle(string text, string sheetName, string id, bool bold = true, ushort rowSpacingAfter = 0, uint mergeColumns = 3, uint rowHeight = 15)
		{
			return new ReportText
			{
				Text = new[]
				{
					text
				},
				MergeColumns = mergeColumns,
				MergeColumnsSpecified = true,
				RowHeight = rowHeight,
				RowHeightSpecified = true,
				Id = id,
				RowSpacingAfter = rowSpacingAfter,
				RowSpacingAfterSpecified = true,
				SheetName = sheetName,
				Bold = bold,
				BoldSpecified = true,
				WrapText = true,
				WrapTextSpecified = true
			};
		}
	}
}
