/*
 * An exception whose message names the variable value that was flagged.
 */
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
  {
   internal class FlaggedVariableException : ExpressionExceptionBase
     {
      public FlaggedVariableException(string flaggedValue) :
         base($"The variable \"{flaggedValue}\" is flagged.")
         { }
     }
  }
