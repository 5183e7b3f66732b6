/*
 * A curve evaluation that also carries a plain integer curve index.
 */
using NormeRex.Data.Xml;

namespace EvaluationViewModels
{
  class CurveIndexEvaluation : CurveEvaluation
  {
    private int m_curveIndex;

    public int CurveIndex
    {
      get { return m_curveIndex; }
      set { m_curveIndex = value; }
    }
  }
}
