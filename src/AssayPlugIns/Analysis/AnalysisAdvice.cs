using System.Collections.Generic;
using NormeRex.PlugIns;
using IAnalysisTip = NormeRex.PlugIns.Interfaces.IAnalysisTip;

namespace AssayPlugIns.Analysis
{
    /// <summary>
    /// The advice (tips) an analysis gathers while it calculates: warnings and errors for the user,
    /// which the loader reads back after the report is built (AnalysisPlugInProxy.LogAdvice).
    /// </summary>
    public abstract class AnalysisAdvice
    {
        List<IAnalysisTip> advice = new List<IAnalysisTip>();

        public List<IAnalysisTip> Advice
        {
            get { return this.advice; }
            set { this.advice = value; }
        }

        public bool AnyAdvice { get; set; }

        protected void AddAdvice(TipType tipType, string message, string link = "")
        {
            this.Advice.Add(new AnalysisTip { Type = tipType, Message = message, Link = link });
            this.AnyAdvice = true;
        }

        class AnalysisTip : IAnalysisTip
        {
            public TipType Type { get; set; }
            public string Message { get; set; }
            public string Link { get; set; }
        }
    }
}
