/*
 * Defines a named store of numeric variables, each carrying a flag, which callers add or update,
 * read back, reflag or clear entirely.
 */
using System;

namespace NormeRex.Analysis.Expressions
{
	public interface IVariableContext
	{
	    Double GetVariableValue(String variableName);
		Boolean GetVariableIsFlagged(String variableName);
		void AddOrUpdateVariable(String variableName, Double value, Boolean isFlagged = false);
		void SetVariableIsFlagged(String variableName, Boolean isFlagged);
		void ClearVariables();
	}
}
