/*
 * Builds and applies the regular expressions that find well position ids and sample group names in
 * equation text, each optionally followed by context modifiers that choose a matrix and a
 * container. Position patterns are sized to the layout and made case-insensitive.
 * ValidatePositionIds walks their matches and reports the first row or column outside the layout,
 * skipping matches that are sample group names. Sample group text is matched against a pattern of
 * the known type names plus an optional group number. ParseContextModifiers turns the captured
 * modifiers into numbers, 0 when absent and -1 for all containers, which are kept in an immutable
 * SampleGroupParseInfo.
 */
namespace NormeRex.Analysis.Expressions.Helpers
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text.RegularExpressions;

  #endregion

  public static class LayoutRegEx
  {
    #region Public Constants and Fields

    /// <summary>
    /// Text of the all-containers modifier; RegExContextModifier and ContextModifierAllLower are
    /// both built from it, so changing it changes what the patterns accept and what parses to -1.
    /// </summary>
    public static string ContextModifierAllTextLower = "all";

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns null when every position is in range, otherwise the message for the first
    /// out-of-range match; a row or column of zero from the conversion is rejected as well.
    /// </summary>
    public static string ValidatePositionIds(string equation, int layoutWidth, int layoutHeight, List<string> sampleTypeNames = null)
    {
      foreach (var match in GetPostionIds(equation, layoutWidth, layoutHeight))
      {
        if (sampleTypeNames != null && Evaluator.ContainsSampleGroupName(match.Value, sampleTypeNames))
        {
          continue;
        }

        int row, col;
        var matchUpper = match.ToString().ToUpper();
        if (matchUpper.EndsWith(ContextModifierAllUpper))
        {
          // Cuts the four-character '.ALL' suffix off before the row and column are read.
          matchUpper = matchUpper.Substring(0, matchUpper.Length - 4);
        }

        Data.PositionHelpers.ToRowCol(matchUpper, out row, out col);
        if (row == 0 || row > layoutHeight)
        {
          return string.Format(
            "The row letter of position {0} is out of the range of the number of rows on the layout ({1}).",
            matchUpper,
            layoutHeight);
        }

        if (col == 0 || col > layoutWidth)
        {
          return string.Format(
            "The column number of position {0} is out of the range of the number of columns on the layout ({1}).",
            matchUpper,
            layoutWidth);
        }
      }

      return null;
    }

    public static IEnumerable<Match> GetPostionIds(
      string equation, int layoutWidth, int layoutHeight)
    {
      return GetPositionIdRegEx(layoutWidth, layoutHeight).Matches(equation).Cast<Match>();
    }

    public static string ReplacePostionIds(
      string equation, Func<Match, string> replacer, int layoutWidth, int layoutHeight)
    {
      // Each position match is replaced by whatever the replacer returns for it; the lambda only
      // adapts the Func to the MatchEvaluator delegate that Regex.Replace expects.
      Func<Match, string> replacerMatchEvaluator = (match) => replacer(match);
      return GetPositionIdRegEx(layoutWidth, layoutHeight).Replace(equation, new MatchEvaluator(replacerMatchEvaluator));
    }

    public static LayoutRegEx.SampleGroupParseInfo ToSampleGroupInfo(
      IEnumerable<string> sampleTypeNames, string sampleGroup)
    {
      var sampleGroupsRegExString =
        BuildSampleGroupsRegExString(sampleTypeNames);
      return ToSampleGroupInfo(sampleGroupsRegExString, sampleGroup);
    }

    #endregion

    #region Properties

    /// <summary>
    /// The whole modifier is optional. Either '.digits', captured as MatrixNum, or a bare '.' comes
    /// first, then any number of '.digits' or '.all' parts captured as ContainerNum, where the last
    /// repetition wins. After a group name, 'std.2.3' gives matrix '.2' and container '.3',
    /// 'std..3' leaves the matrix unset with container '.3', and 'std.2' sets only the matrix.
    /// </summary>
    public static string RegExContextModifier
    {
      get
      {
        return
          string.Format(
            @"(((?<MatrixNum>\.\d+)|\.)(?<ContainerNum>\.(\d+|{0}))*)?", 
            ContextModifierAllTextLower);
      }
    }

    #endregion

    #region Public Methods

    public static Regex GetPositionIdRegEx(int layoutWidth, int layoutHeight)
    {
      // A new case-insensitive regex is built on every call from the layout's height and width and
      // the context modifier pattern.
      return
        Data.Helpers.RegularExpressionHelpers.CreteRegExIgnoreCase(
          Data.PositionHelpers.BuildPositionIdRegularExpression(layoutHeight, layoutWidth, RegExContextModifier));
    }

    public static string BuildSampleGroupsRegExString(IEnumerable<string> sampleTypeNames)
    {
      // The group number is optional digits, so both 'std' and 'std2' match, with an empty
      // GroupNumber capture in the first case.
      return
        Data.Helpers.RegularExpressionHelpers.LookBehindNoLettersOrDigits
        + BuildSampleTypesRegExString(sampleTypeNames)
        + @"(?<GroupNumber>\d*)"
        + RegExContextModifier
        + Data.Helpers.RegularExpressionHelpers.LookAheadNoLettersOrDigitsOrUnderscore;
    }

    public static string BuildSampleTypesRegExString(IEnumerable<string> sampleTypeNames)
    {
      // Names are joined as alternatives and lower-cased; matching ignores case, so the captured
      // TypeName keeps the case written in the input.
      var sampleTypesString = String.Join("|", sampleTypeNames).ToLower();
      return @"(?<TypeName>" + sampleTypesString + ")";
    }

    public static LayoutRegEx.SampleGroupParseInfo ToSampleGroupInfo(
      string sampleGroupsRegEx, string sampleGroup)
    {
      // Regex.Match takes the first match anywhere in the text, not necessarily the whole string.
      // With type names std and blank, 'std3.2' gives TypeName 'std', group 3, matrix 2 and
      // container 0.
      var match = Regex.Match(sampleGroup, sampleGroupsRegEx, RegexOptions.IgnoreCase);
      if (match.Success)
      {        
        var typeName = match.Groups["TypeName"].Value;
        var groupNumValue = 0;
        var groupNumText = match.Groups["GroupNumber"].Value;
        // A missing group number becomes 0 and an explicit 0 (or '00') is rejected, so 0 in the
        // result always means no number was given; digits beyond the Int32 range make Int32.Parse
        // throw.
        if (!String.IsNullOrEmpty(groupNumText))
        {
          groupNumValue = Int32.Parse(groupNumText);
          if (groupNumValue == 0)
          {
            throw new ArgumentException(string.Format(
              "A specified group number 0 is not valid for {0}.",
              sampleGroup));
          }
        }

        int matrixNum;
        int containerNum;
        ParseContextModifiers(match, out matrixNum, out containerNum);
        return new SampleGroupParseInfo(sampleGroup, typeName, groupNumValue, containerNum, matrixNum);
      }

      // Text with no match anywhere is reported as an invalid sample group name.
      throw new ArgumentException(string.Format("{0} is not a valid sample group name.", sampleGroup));
    }

    public static void ParseContextModifiers(Match match, out int matrixNum, out int containerNum)
    {
      // Absent groups give 0, and only the container modifier may be 'all', which comes back as
      // -1.
      var matrixNumGroup = match.Groups["MatrixNum"];
      matrixNum = 
        !matrixNumGroup.Success 
          ? 0
          : ParseContextModifier(matrixNumGroup.Value);

      var containerNumGroup = match.Groups["ContainerNum"];
      containerNum =
        containerNumGroup.Success 
          ? ParseContextModifier(containerNumGroup.Value, true) 
          : 0;
    }

    private static int ParseContextModifier(string modifier, bool allSupported = false)
    {
      // The captured value keeps its leading dot, which is checked here and skipped before
      // parsing, so '.12' parses to 12.
      if (modifier[0] != '.')
      {
        throw new ArgumentException(string.Format("Context modifier is not valid {0}.", modifier));
      }

      if (allSupported)
      {
        // Lower-casing first lets '.ALL' or '.All' match as well.
        if (modifier.ToLower() == ContextModifierAllLower)
        {
          // WARNING: -1 implies ALL.
          return -1;
        }
      }

      return Int32.Parse(modifier.Substring(1));
    }

    public static string ContextModifierAllLower
    {
      get { return string.Format(".{0}", ContextModifierAllTextLower); }
    }

    public static string ContextModifierAllUpper
    {
      get
      {
        return ContextModifierAllLower.ToUpper();
      }
    }

    /// <summary>
    /// Immutable result of ToSampleGroupInfo: GroupNumber, ContainerNum and MatrixNum are 0 when
    /// not given, and ContainerNum is -1 for all containers.
    /// </summary>
    public class SampleGroupParseInfo
    {
      private readonly string sampleGroup;
      private readonly string typeName;
      private readonly int groupNumber;
      private readonly int containerNum;
      private readonly int matrixNum;

      /// <summary>
      /// The container number comes before the matrix number here, the reverse of the order the two
      /// modifiers are written in the text.
      /// </summary>
      public SampleGroupParseInfo(
        string sampleGroup, string typeName, int groupNumber, int containerNum, int matrixNum)
      {
        this.sampleGroup = sampleGroup;
        this.typeName = typeName;
        this.groupNumber = groupNumber;
        this.containerNum = containerNum;
        this.matrixNum = matrixNum;
      }

      public string SampleGroup { get { return this.sampleGroup; } }
      public string TypeName { get { return this.typeName; } }
      public int GroupNumber { get { return this.groupNumber; } }
      public int ContainerNum { get { return this.containerNum; } }
      public int MatrixNum { get { return this.matrixNum; } }

    }
    #endregion
  }
}
