/*
 * Builds the ordered list of import scenarios to try and decides, after each attempt, whether to
 * try the next one. The constructor and Reset build the scenarios once and store them as a list.
 * The caller passes the previous attempt's result to MoveNext. MoveNext stops on success or on
 * certain failure kinds, and otherwise advances and clears the result.
 */
namespace ImportSupport
{
using System.Linq;
using System.Collections.Generic;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Logging;
using NormeRex.Data.Import;
internal class ImportScenarioEnumerator : ImportScenarioEnumeratorBase
{
 /// <summary>
 /// Walks the list built by InitializeEnumerator; Reset replaces it with a new one.
 /// </summary>
 private System.Collections.Generic.IEnumerator<NormeRex.PlugIns.DataImport.ImportScenario> enumerator;

public ImportScenarioEnumerator(NormeRex.PlugIns.DataImport.IImportMethodProvider provider, NormeRex.PlugIns.Logging.ILog log, NormeRex.PlugIns.DataImport.ImportConfiguration configuration)
	:
	base(provider, log, configuration)
{
   // Builds the scenarios here, so the base constructor must already have set Provider and
   // Configuration.
   InitializeEnumerator(); 
   }
 System.Collections.Generic.IEnumerator<NormeRex.PlugIns.DataImport.ImportScenario> Enumerator
{
 get
 {
 return enumerator
;}
 set
 {
 enumerator
 = value;}}
public override NormeRex.PlugIns.DataImport.ImportScenario Current
{
 get
  {
  return Enumerator.Current;
  }
  }
 System.Collections.Generic.IEnumerable<NormeRex.PlugIns.DataImport.ImportScenario> GetScenarios()
{
   // The configured scenario comes first; the other methods follow only when GetOtherScenarios
   // allows them.
   return GetConfiguredScenarios().Concat(GetOtherScenarios());
}
private System.Collections.Generic.IEnumerable<NormeRex.PlugIns.DataImport.ImportScenario> GetConfiguredScenarios()
  {
 // With no configured method this yields nothing, and every scenario comes from GetOtherScenarios.
 if (!Configuration.ImportMethod.HasValue)
 {
  yield break;
 }
 NormeRex.PlugIns.DataImport.IImportMethodRef method = Provider[Configuration.ImportMethod.Value];
 // Uses the configured settings rather than ImportMethodSettings.Default.
 yield return new NormeRex.PlugIns.DataImport.ImportScenario(method, Configuration.Settings);
}
System.Collections.Generic.IEnumerable<NormeRex.PlugIns.DataImport.ImportScenario> GetOtherScenarios()
{
  // A configured method hides the other methods unless TryAllOnError is set. For example, a
  // configured method with TryAllOnError false gives exactly one scenario.
  if (Configuration.ImportMethod.HasValue)
    {
  if (!Configuration.TryAllOnError)
    {
   return Enumerable.Empty<NormeRex.PlugIns.DataImport.ImportScenario>();
   }
  }
 // The configured method is not filtered out here, so with TryAllOnError it can run again with
 // default settings.
 return GetMethods().Select(method => new NormeRex.PlugIns.DataImport.ImportScenario(method, NormeRex.Data.Import.ImportMethodSettings.Default));
   }
System.Collections.Generic.IEnumerable<NormeRex.PlugIns.DataImport.IImportMethodRef> GetMethods()
  {
 // Skips fallback and Custom methods, puts higher Priority first, and breaks ties by the method
 // value.
 return Provider.Enumerate().Where(method => !method.IsFallback && method.Method != NormeRex.Data.Xml.ImportMethod.Custom).OrderByDescending(method => method.Priority).ThenBy(method => method.Method);
}
 /// <summary>
 /// A null result means nothing has been tried yet, so it advances.
 /// </summary>
 public override bool MoveNext(ref NormeRex.PlugIns.ImportMethod.IImportResult result)
{
 if (result != null)
{
 if (!result.Success)
{
 // Each failure type in this chain ends the search instead of moving on to the next scenario.
 if (result is NormeRex.PlugIns.ImportMethod.CustomImportErrorMessageResult)
{
 return false;
  }
 else if (result is NormeRex.PlugIns.ImportMethod.MeasurementsIncompatibleResult)
{
 return false;
  }
 else if (result is NormeRex.PlugIns.ImportMethod.DimensionsRequiredImportResult)
{
 return false;
  }
 else if (result is NormeRex.PlugIns.ImportMethod.AmbiguousImportScriptImportResult)
{
 return false;
  }
 else if (result is NormeRex.PlugIns.ImportMethod.InvalidNumericImportResult)
{
 return false;
  }
 else if (result is NormeRex.PlugIns.ImportMethod.MisInvalidConfigurationImportResult)
{
 return false;
  }
 else if (result is NormeRex.PlugIns.ImportMethod.SecurityBlockedImportResult)
{
 return false;
  }
}
 else
{
 // A successful import ends the enumeration.
 return false;
}
}
 return MoveToNextScenario(ref result);
}
bool MoveToNextScenario(ref NormeRex.PlugIns.ImportMethod.IImportResult result)
{
 // Clears the result, so after each advance the caller holds null until the next attempt.
 result = null;
return Enumerator.MoveNext();
}
public override void Reset()
{
 InitializeEnumerator(); 
   }
 void InitializeEnumerator()
{
 // ToList fixes the provider's methods at this point; later provider changes show up only after
 // Reset.
 Enumerator = GetScenarios().ToList().GetEnumerator(); 
  }
}
}
