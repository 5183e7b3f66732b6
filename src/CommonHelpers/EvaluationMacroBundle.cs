/*
 * Resolves macro keys that begin with "=" into macros whose value comes from evaluating the rest
 * of the key as an expression against an analysis context. EvaluationMacroBundle answers Contains
 * and Get by checking that prefix, and gives each ExpressionMacro a delegate back to its own
 * GetEvaluator, so the evaluator is fetched each time Value is read rather than when the macro is
 * built. The analysis context is built from the current results version, or the latest one when
 * there is no current one, and is cached together with that version. When the version changes, the
 * old context is disposed and a new one is built, and Dispose releases whichever context is
 * cached.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Packages;
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Data.Analysis;
using NormeRex.Macro;
using CommonHelpers;

namespace CommonHelpers
{
  internal class ExpressionMacro : MacroBase
  {
    private readonly string expression;
    private readonly Func<IContextualEvaluator> evaluatorProvider;

    /// <summary>
    /// The key keeps its "=" prefix, while expression holds only the text after it; only the
    /// provider is checked for null.
    /// </summary>
    public ExpressionMacro(string key, string expression, Func<IContextualEvaluator> evaluatorProvider) 
      : base(key, null)
    {
      this.expression = expression;
      if (evaluatorProvider == null) throw new ArgumentNullException("evaluatorProvider");
      this.evaluatorProvider = evaluatorProvider;
    }


    string Expression
    {
      get { return this.expression; }
    }

    private Func<IContextualEvaluator> EvaluatorProvider
    {
      get { return this.evaluatorProvider; }
    }

    public override string Value
    {
      get
      {
        string value;
        // The success flag is ignored, so Value is whatever the evaluator leaves in the out
        // parameter.
        this.EvaluatorProvider().TryEvaluateAsString(this.Expression, out value);
        return value;
      }
    }
  }
}

namespace NormeRex.Macro.Desktop
{
  public class EvaluationMacroBundle : MacroBundleBase, IDisposable
  {
    private const string EvaluatorPrefix = "=";

    private readonly IAssayContent assayContent;
    private readonly IProcessorDataFactory processorDataFactory;
    private readonly IAnalysisContextFactory analysisContextFactory;

    private IAssayPackageResultsVersion cachedVersion;
    private IAnalysisContext cachedContext;

    public EvaluationMacroBundle(IMacroKeyStyle style, IAssayContent assayContent, IProcessorDataFactory processorDataFactory, IAnalysisContextFactory analysisContextFactory) 
      : base(style)
    {
      if (assayContent == null) throw new ArgumentNullException("assayContent");
      this.assayContent = assayContent;

      this.processorDataFactory = processorDataFactory ?? throw new ArgumentNullException("processorDataFactory");
      this.analysisContextFactory = analysisContextFactory ?? throw new ArgumentNullException("analysisContextFactory");
    }

    private IAssayContent AssayContent
    {
      get { return this.assayContent; }
    }

    private IProcessorDataFactory ProcessorDataFactory
    {
      get { return this.processorDataFactory; }
    }

    private IAnalysisContextFactory AnalysisContextFactory
    {
      get { return this.analysisContextFactory; }
    }

    private IAssayPackageResultsVersion CachedVersion
    {
      get { return this.cachedVersion; }
      set { this.cachedVersion = value; }
    }

    private IAnalysisContext CachedContext
    {
      get { return this.cachedContext; }
      set { this.cachedContext = value; }
    }

    protected override IEnumerable<IMacro> EnumeratePrivate()
    {
      // Lists nothing, since expression macros come into being only when a key is asked for
      // through Contains and Get.
      return Enumerable.Empty<IMacro>();
    }

    protected override bool Contains(string key)
    {
      return this.ContainsEvaluator(key);
    }

    protected override IMacro Get(string key)
    {
      // A key without the prefix does not yield null; it yields a FixedMacro that carries an
      // explanatory message.
      return this.ContainsEvaluator(key) ? this.BuildEvaluatorMacro(key) : new FixedMacro(key, string.Empty, "The requested macro " + key + " is not an expression.");
    }


    private IMacro BuildEvaluatorMacro(string keyWithPrefix)
    {
      // For the key "=1+2" the expression becomes "1+2".
      string expressionStripped = keyWithPrefix.Substring(EvaluatorPrefix.Length);
      // The method group is passed rather than called, so the context lookup happens later, on
      // each read of Value.
      return new ExpressionMacro(keyWithPrefix, expressionStripped, this.GetEvaluator);
    }

    private bool ContainsEvaluator(string key)
    {
      // For example, "=x" matches but " =x" does not, because the prefix must be the very first
      // character.
      return key.StartsWith(EvaluatorPrefix);
    }

    private IContextualEvaluator GetEvaluator()
    {
      return this.GetAnalysisContext().GetEvaluator();
    }

    private IAnalysisContext GetAnalysisContext()
    {
      // The current results version wins, and the latest version is only the fallback.
      return this.GetUnknownAnalysisContext(this.AssayContent.CurrentResultsVersion ?? this.AssayContent.LatestResultsVersion);
    }

    private IAnalysisContext GetUnknownAnalysisContext(IAssayPackageResultsVersion version)
    {
      return this.GetCachedAnalysisContext(version) ?? this.BuildAnalysisContext(version);
    }

    private IAnalysisContext GetCachedAnalysisContext(IAssayPackageResultsVersion version)
    {
      // Interface operands make != a reference comparison, so a different version object misses
      // the cache even if it holds equal data.
      return (this.CachedVersion != version || this.CachedContext == null) ? null : this.CachedContext;
    }

    private IAnalysisContext BuildAnalysisContext(IAssayPackageResultsVersion version)
    {
      // The previous context is released before its replacement is built, because only one context
      // is ever cached.
      this.DisposeAnalysisContext();
      var evaluationResults = version.GetEvaluationResults();
      var runDetails = version.GetRunDetails();
      this.CachedContext = this.BuildAnalysisContext(evaluationResults, runDetails);
      this.CachedVersion = version;
      return this.CachedContext;
    }

    private IAnalysisContext BuildAnalysisContext(EvaluationResults evaluationResults, AssayRunDetails runDetails)
    {
      var processorData = this.ProcessorDataFactory.Create(evaluationResults, runDetails, null, false);
      var analysisOutputs = AnalysisOutputs.LoadFromEvaluationResults(evaluationResults);
      return this.AnalysisContextFactory.Build(processorData, analysisOutputs);
    }

    public void Dispose()
    {
      this.DisposeAnalysisContext();
    }

    /// <summary>
    /// A context that does not implement IDisposable, or a null context, is skipped without error.
    /// </summary>
    private void DisposeAnalysisContext()
    {
      (this.CachedContext as IDisposable)?.Dispose();
    }
  }
}
