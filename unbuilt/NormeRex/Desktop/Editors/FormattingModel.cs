/*
 * Describes one fixed numeric formatting choice, its display name and the lowest precision it
 * allows. Every value is set once in the constructor, and the minimum precision defaults to 0.
 */
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Editors
{
  public class FormattingModel : ViewModelBase
  {
    private readonly NumericalFormattingType m_type;
    private readonly string m_name;
    private readonly int m_precisionMinValue;

    public FormattingModel(NumericalFormattingType type, string name, int precisionMinValue = 0)
    {
      m_type = type;
      m_name = name;
      m_precisionMinValue = precisionMinValue;
    }

    public NumericalFormattingType Type
    {
      get { return m_type; }
    }
    public string Name
    {
      get { return m_name; }
    }

    public int PrecisionMinValue
    {
      get { return m_precisionMinValue; }
    }
  }
}
