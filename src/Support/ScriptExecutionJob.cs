/*
 * Compiles and runs C# script code against a globals object and turns the outcome into a
 * ScriptExecutionResult instead of throwing. The abstract base derives from MarshalByRefObject, so
 * callers can hold a proxy and call Execute across an AppDomain boundary. After a successful run,
 * globals that implement ITransaction are committed.
 */
using System;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis;
using System.Threading;
using System.Linq;
using NormeRex.PlugIns.Interfaces;
using NormeRex.Scripting;

namespace Support
{
    internal class ScriptRunner<TGlobals> : ScriptRunnerBase where TGlobals : class
    {
        private readonly string code;
        private readonly TGlobals globals;
        private readonly ScriptOptions scriptOptions;

        public ScriptRunner(string code, TGlobals globals, ScriptOptions scriptOptions)
        {
            this.code = code;
            this.globals = globals;
            this.scriptOptions = scriptOptions;
        }

        private string Code => code;

        private TGlobals Globals => globals;

        private ScriptOptions ScriptOptions => scriptOptions;

        /// <summary>
        /// The compile flag is declared outside the try so the catch blocks can report it.
        /// </summary>
        public override ScriptExecutionResult Execute()
        {
            bool hasCompilationErrors = false;

            try
            {
                var script = CSharpScript.Create(Code, ScriptOptions, typeof(TGlobals));
                // A default token that can never be cancelled, so the run cannot be stopped from
                // outside.
                var cancellationToken = new CancellationToken();

                // Set when Compile returns any diagnostic, warnings included.
                hasCompilationErrors = script.Compile(cancellationToken).Any();

                using (var task = script.RunAsync(Globals, cancellationToken: cancellationToken))
                {
                    // Blocks until the script finishes; a fault thrown here arrives wrapped in an
                    // AggregateException.
                    task.Wait();
                }

                (Globals as ITransaction)?.Commit();

                // Commit runs only after the script finished; an exception from Commit is reported
                // as a failure.
                return ScriptExecutionResult.CreateSuccess(Globals);
            }
            catch (AggregateException aggregateException)
            {
                // Only the first inner exception is kept.
                return ScriptExecutionResult.CreateFailed(hasCompilationErrors, aggregateException.InnerException);
            }
            catch (Exception exception)
            {
                return ScriptExecutionResult.CreateFailed(hasCompilationErrors, exception);
            }
        }
    }

    internal abstract class ScriptRunnerBase : MarshalByRefObject
    {
        public abstract ScriptExecutionResult Execute();
    }
}
