/*
 * Declares two enums: cell selection as a range or a single cell, and matrix content as grid,
 * rows, columns or positions.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;

using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;

// ReSharper disable RedundantIfElseBlock

namespace NormeRex.Desktop.Wizard.Steps {
public enum CellSelectionMode  {
  Range,
  Single
}

public enum MatrixContentType  {
  Grid,
  Rows,
  Columns,
  Positions
}
}
