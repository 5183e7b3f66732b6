/*
 * Contract for a column model that can be cloned and has a display name.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Tools;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Validation;
using System.ComponentModel;

namespace NormeRex.Desktop.Controls
{
  internal interface IColumnModel : IDataModel
  {
    /// <summary>
    /// IColumnModel extends only the non-generic IDataModel, so this is its own member and does not
    /// implement IDataModel&lt;T&gt;.GetDataModel.
    /// </summary>
    SampleTableColumnBase GetDataModel();

    IColumnModel Clone();

    string DisplayName { get; }
  }
}
