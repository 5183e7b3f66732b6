/*
 * Defines a fixed set of lower-case names as public string constants, and GetNames lists them
 * through reflection. Adding another public string constant here is enough for it to appear in
 * GetNames. Mean and Average are separate entries with separate values, so both are listed.
 */
#region using

using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#endregion

namespace NormeRex.Data.Helpers
{
  public static class FunctionNames
  {
    public const string Evalposid = "evalposid";
    public const string Evalsamplegroup = "evalsamplegroup";
    public const string Evalvariable = "evalvariable";
    public const string Evalposvalue = "evalposvalue";
    public const string Evalproperty = "evalproperty";
    public const string Mean = "mean";
    public const string Average = "average";
    public const string Median = "median";
    public const string Sd = "sd";
    public const string Se = "se";
    public const string Var = "var";
    public const string Pcv = "pcv";
    public const string Sum = "sum";
    public const string Count = "count";
    public const string Ifthenelse = "ifthenelse";
    public const string Fdotinv = "fdotinv";
    public const string Fdotdist = "fdotdist";
    public const string Auc = "auc";
    public const string Posnum = "posnum";
    public const string Posgroup = "posgroup";
    public const string Postype = "postype";
    public const string Posreplicate = "posreplicate";
    public const string Layoutwidth = "layoutwidth";
    public const string Layoutheight = "layoutheight";
    public const string Layoutpositions = "layoutpositions";
    public const string Layoutnumcontainers = "layoutnumcontainers";
    public const string Layoutnumgroups = "layoutnumgroups";
    public const string Layoutnumpositions = "layoutnumpositions";
    public const string Layoutnumusedpositions = "layoutnumusedpositions";
    public const string Layoutnumgroupsacrosscontainers = "layoutnumgroupsacrosscontainers";
    public const string Layoutcommonnumreplicatestype = "layoutcommonnumreplicatestype";
    public const string Layouttype = "layouttype";
    public const string Groupvalue = "groupvalue";
    public const string Isgroupflagged = "isgroupflagged";
    public const string Xpath = "xpath";

    /// <summary>
    /// Const fields are static literal fields, so they pass the Public | Static filter, and
    /// GetValue(null) returns their values without an instance. Any other public static string
    /// field added later, including a readonly one, would be listed too. Reflection does not
    /// promise field order, so callers should not depend on the sequence.
    /// </summary>
    public static IEnumerable<string> GetNames()
    {
      return
        from f in typeof (FunctionNames).GetFields(BindingFlags.Public | BindingFlags.Static)
        where f.FieldType == typeof (string)
        select (string) f.GetValue(null);
    }
  }
}
