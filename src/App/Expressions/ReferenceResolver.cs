/*
 * Parses position and sample-group references in expression text against the protocol's layout,
 * turning them into expression objects or into caller-supplied replacement strings. All three
 * regexes come from one position pattern, built from the layout and locale the first time any of
 * them is needed. Each parse validates what it matched, either the row and column range or the
 * group number. It then reads container and matrix context from named groups of the same match.
 * Callers either parse a single notation or pass a resolve callback to the Replace methods, which
 * rewrite every match in a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
  {
   internal class ReferenceResolver
     {
      public ReferenceResolver(IProtocolContext protocol, ILocale locale)
        {
         Protocol = protocol ?? throw new ArgumentNullException("protocol");
         Locale = locale ?? throw new ArgumentNullException("locale");
         // Deferring the build means the layout is read only when a regex is first requested, and
         // the pattern is built at most once per resolver.
         _SamplePattern = new Lazy<PositionPatterns>(() => new SampleNamePatternBuilder(Layout, locale).CreatePositionPattern());
        }

      private IProtocolContext Protocol { get; set; }
      private ILocale Locale { get; set; }

      private Layout Layout => Protocol.Layout;
      private PositionPatterns SamplePattern => _SamplePattern.Value;
      private readonly Lazy<PositionPatterns> _SamplePattern;
      /// <summary>
      /// Each regex is built from the shared pattern on first access and then reused from its
      /// backing field.
      /// </summary>
      public Regex SampleTypeRegex => _SampleTypeRegex ?? (_SampleTypeRegex = SamplePattern.SampleType.ToRegex());
      private Regex _SampleTypeRegex = default;
      public Regex SampleGroupRegex => _SampleGroupRegex ?? (_SampleGroupRegex = SamplePattern.SampleGroup.ToRegex());
      private Regex _SampleGroupRegex = default;
      private Regex PositionRegex => _PositionRegex ?? (_PositionRegex = SamplePattern.PositionId.ToRegex());
      private Regex _PositionRegex = default;

      /// <summary>
      /// Initialize position module by the given position notation.
      /// </summary>
      /// <param name="positionNotation">Position in the form of row-column (R-C) or in number.
      /// Row is alphabet or index number, and 0 if no row selection.
      /// Column is index number, and 0 if no column selection.</param>
      public PositionExpression ParsePosition(string positionNotation) {
         var match = PositionRegex.Match(positionNotation);
         if (!match.Success)
            throw new ExpressionValidationException(positionNotation, "The position reference is not recognized.");
         // A failed match is rejected above, so the overload always receives a successful match.
         return ParsePosition(match);
         }

      /// <summary>
      /// Reads the named "Position" group for the index and takes the context from the same match,
      /// so both come from one piece of text.
      /// </summary>
      private PositionExpression ParsePosition(Match m) {
         var position = m.Groups["Position"].Value;
         var positionIndex = GetPositionIndex(position);
         var context = ExtractExpressionContext(m);
         // The expression keeps the matched text, which may be only part of the input string.
         return new PositionExpression(m.Value, positionIndex, context);
         }
      private int GetPositionIndex(string positionValue) {
         var (rowIndex, colIndex) = ToRowCol(positionValue);
         CheckRowIndex(positionValue, rowIndex);
         CheckColIndex(positionValue, colIndex);
         // Only upper bounds are checked. A row equal to Height or a column equal to Width passes,
         // and 0 also passes, which the notation uses for "no selection".
         return PositionHelpers.CalculateUPositionIndex(rowIndex, colIndex, Layout.Width);
         }
      private void CheckRowIndex(string positionValue, int rowIndex) {
         if (rowIndex > Layout.Height)
            throw new ExpressionValidationException(positionValue, $"The row number of position {positionValue} is out of the range of the number of rows on the layout ({Layout.Height}).");
         }
      private void CheckColIndex(string positionValue, int colIndex) {
         if (colIndex > Layout.Width)
            throw new ExpressionValidationException(positionValue, $"The column number of position {positionValue} is out of the range of the number of columns on the layout ({Layout.Width}).");
         }
      private (int row, int col) ToRowCol(string positionValue) {
         try {
            PositionHelpers.ToRowCol(positionValue, out var row, out var col);
            return (row, col);
            }
         catch(Exception exc) {
            // Any helper failure is rethrown as a validation exception carrying the same message,
            // so callers deal with a single exception type.
            throw new ExpressionValidationException(positionValue, exc.Message);
            }
         }

      /// <summary>
      /// Resolve sample selection identifiers in a string and return an equatable string.
      /// </summary>
      public string ReplaceSampleGroups(string s, Func<SampleExpression, string> resolve) {
         // Each sample-group list match is scanned again and every single group in it is replaced
         // by resolve's result. Only the outer ends are trimmed: for example, "[S1]" resolved to
         // "v" becomes "[v]" and then "v".
         string matchEvaluator(Match m) {
            /*HACK 
             * Remove "[]" that generated from sample amount expression, in case the expression
             * has a name that match the sample name, e.g. SamAmount="Sample1.Concentration".
             */
            return SampleGroupRegex
               .Replace(m.Value, match => resolve(ParseSampleGroup(match)))
               .Trim(new char[] { '[', ']' });
            }
         // Text outside the list matches is copied through unchanged.
         return KnownRegEx.ToRegex(SamplePattern.SampleGroupList).Replace(s, matchEvaluator);
         }

      /// <summary>
      /// Returns true if a sample group expression without expression context, otherwise false.
      /// </summary>
      public bool IsSampleType(string sampleGroupExpression) => SampleTypeRegex.IsMatch(sampleGroupExpression);

      /// <summary>
      /// Resolve position identifiers in a string and return an equatable string.
      /// </summary>
      public string ReplacePositions(string s, Func<PositionExpression, string> resolve) {
         // Every match is parsed and range-checked before resolve is called. One invalid position
         // throws and abandons the whole replacement.
         string matchEvaluator(Match m) => resolve(ParsePosition(m));
         return PositionRegex.Replace(s, matchEvaluator);
         }

      /// <summary>
      /// Extract list of positions in a string in the form of row-column (R-C) or in number.
      /// </summary>
      public IEnumerable<string> GetPositionValues(string s) =>
         PositionRegex.Matches(s).OfType<Match>().Select(match => match.Value);

      /// <summary>
      /// Initialize sample type module by the given sample type notation.
      /// </summary>
      public SampleExpression ParseSampleGroup(string sampleTypeNotation) {
         var match = SampleGroupRegex.Match(sampleTypeNotation);
         if (!match.Success)
            throw new ExpressionValidationException(sampleTypeNotation, "The sample group is not recognized.");
         return ParseSampleGroup(match);
         }

      private SampleExpression ParseSampleGroup(Match m) {
         var sampleTypeName = m.Groups["TypeName"].Value;
         // A missing group number is accepted and stays 0, while an explicit 0 is rejected.
         if (!GetSampleGroupNumber(m, out var groupNumber))
            throw new ExpressionValidationException(m.Value, "The group number 0 is not valid.");
         var typeIndex = GetSampleTypeInfo(sampleTypeName, groupNumber);
         var context = ExtractExpressionContext(m);
         return new SampleExpression(m.Value, typeIndex, context);
         }

      private SampleInfo GetSampleTypeInfo(string sampleTypeName, int groupNumber) {
         var typeIndex = Layout.FindSampleTypeByName(sampleTypeName).Id;
         // The number is used directly as the group index, with no offset applied.
         var groupIndex = groupNumber; // group number is by index, not by id.
         // No replicate is selected, so the reference covers the whole group.
         var repNumber = default(int?);
         return new SampleInfo(typeIndex, groupIndex, repNumber);
         }

      private bool GetSampleGroupNumber(Match m, out int groupNumber) {
         // For example, "" gives 0 and true, "2" gives 2 and true, and "0" gives 0 and false.
         groupNumber = 0;
         var s = m.Groups["GroupNumber"].Value;
         if (string.IsNullOrEmpty(s))
            return true;
         groupNumber = int.Parse(s);
         return groupNumber > 0;
         }

      /// <summary>
      /// The matrix number comes from MatrixNum as a decimal, else from FieldId as letters, else it
      /// is 0. The flag records that the letter form was used. The container is 0 when absent.
      /// </summary>
      private MatrixReference ExtractExpressionContext(Match m) {
         var matrixGroup = m.Groups["MatrixNum"];
         var fieldGroup = m.Groups["FieldId"];
         var compNumFromLetter = fieldGroup.Success;
         var matrixNumber = matrixGroup.Success ? GetMatrixNumber(matrixGroup.Value) :
            fieldGroup.Success ? GetFieldNumber(fieldGroup.Value) : 0;
         var containerGroup = m.Groups["ContainerNum"];
         var containerNumber = containerGroup.Success ? GetContainerNumber(containerGroup.Value) : 0;
         return new MatrixReference(containerNumber, matrixNumber, compNumFromLetter);
         }
      private int GetMatrixNumber(string capturedContext) {
         var modifierSubValue = ToModifierSubValue(capturedContext);
         return ParseDecinmalNumber(modifierSubValue);
         }
      private int GetFieldNumber(string capturedContext) =>
         ParseMatrixNumber(ToModifierSubValue(capturedContext));
      private int GetContainerNumber(string wellSampleContext) {
         var modifierSubValue = ToModifierSubValue(wellSampleContext);
         // "all" in any letter case maps to -1, meaning every container.
         if (string.Equals(modifierSubValue, "all", StringComparison.OrdinalIgnoreCase)) return -1;
         return ParseDecinmalNumber(modifierSubValue);
         }
      private string ToModifierSubValue(string capturedContext) {
         // Captured context must begin with '.', which is stripped, so ".3" yields "3".
         if (capturedContext[0] != '.') throw ContextModifierException(capturedContext);
         return capturedContext.Substring(1);
         }

      private static Exception ContextModifierException(string capturedContext) =>
         new ExpressionValidationException(capturedContext, "Context modifier is not recognized.");

      private static int ParseMatrixNumber(string matrixNumberAsLetter) {
         // Any failure of the letter conversion is reported as an unrecognized context modifier.
         try { return PositionHelpers.ParseIndexFromLetters(matrixNumberAsLetter); }
         catch(Exception) {
            throw ContextModifierException(matrixNumberAsLetter);
            }
         }

      private static int ParseDecinmalNumber(string sampleWellValue) {
         // Non-numeric text such as "x" is reported as an unrecognized context modifier rather
         // than as a parse error.
         if (!int.TryParse(sampleWellValue, out var result))
            throw ContextModifierException(sampleWellValue);
         return result;
         }
      }
   }
