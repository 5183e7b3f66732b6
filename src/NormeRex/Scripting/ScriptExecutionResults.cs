/*
 * Pairs the outcomes of a global and a local script run into one serializable value; the
 * constructor does no checks, so either part may be null.
 */
using System;

namespace NormeRex.Scripting
{
    [Serializable]
    public class ScriptExecutionResults
    {
        public ScriptExecutionResults(ScriptExecutionResult globalResult, ScriptExecutionResult localResult)
        {
            GlobalResult = globalResult;
            LocalResult = localResult;
        }

        public ScriptExecutionResult GlobalResult { get; }

        public ScriptExecutionResult LocalResult { get; }
    }
}
