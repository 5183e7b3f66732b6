/*
 * Compiles and runs C# scripts through Roslyn scripting, using options built from the configured
 * assemblies and namespaces. UpdateAssemblies fills the shared script options that Execute and
 * CreateScript both read; until it runs, those options are null. Execute wraps the code and
 * globals in a ScriptRunner. ExecuteIsolated then decides whether the runner goes through a
 * directly created IsolatedInvoker or through one obtained from the proxy factory.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using NormeRex.Data.Roslyn;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Scripts;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using NormeRex.Factory;
using Support;

namespace NormeRex.Scripting
{
    public class ScriptingHost
    {
        public ScriptingHost(AssemblyLoader loader, ILog log)
        {
            if (loader == null)
            {
                throw new ArgumentNullException(nameof(loader));
            }
            _optionsBuilder = new ScriptLoaderProxy(loader);

            _logger = log ?? throw new ArgumentNullException(nameof(log));

            _factory = new ProxyFactory(Log);
        }

        private ScriptLoaderProxy OptionsBuilder => _optionsBuilder;

        private ILog Log => _logger;

        private IProxyFactory ProxyFactory => _factory;

        public void UpdateAssemblies(IEnumerable<IScriptAssembly> assemblies = null, IEnumerable<IScriptNamespace> namespaces = null)
        {
            // Replaces the options as a whole; a null argument stays null rather than becoming an
            // empty array, since default for an array is null.
            _scriptOptions = OptionsBuilder.CreateScriptOptions(assemblies?.ToArray(), namespaces != null ? namespaces.ToArray() : default);
        }

        public ScriptExecutionResult Execute<T>(string code, T globals) where T : class
        {
            var script = new global::Support.ScriptRunner<T>(code, globals, _scriptOptions);
            if (!ExecuteIsolated)
            {
                return ExecuteInIsolation(new IsolatedInvoker());
            }
            else
            {
                return ExecuteIsolatedProcess<IsolatedInvoker>(ExecuteInIsolation);
            }

            // The same local function serves both branches: it is called directly with a new
            // invoker, or passed as the delegate that receives the proxied instance.
            ScriptExecutionResult ExecuteInIsolation(IsolatedInvoker invoker) => invoker.Run(script);
        }

        public bool ExecuteIsolated
        {
            get { return _executeMode; }
            set { _executeMode = value; }
        }

        /// <summary>
        /// TExecutor must derive from MarshalByRefObject so calls on proxy.Instance go by
        /// reference. The proxy is disposed as soon as func returns, so the result must come back
        /// from that single call.
        /// </summary>
        private ScriptExecutionResult ExecuteIsolatedProcess<TExecutor>(Func<TExecutor, ScriptExecutionResult> func)
            where TExecutor : MarshalByRefObject, new()
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }
            using (var proxy = ProxyFactory.Create<TExecutor>())
            {
                return func.Invoke(proxy.Instance);
            }
        }
        /// <summary>
        /// Cuts the text at the first Roslyn submission frame and trims trailing whitespace. For
        /// example, "Boom\n   at Submission#0.&lt;&lt;Initialize&gt;&gt;d__0.MoveNext()..." becomes
        /// "Boom"; text without that frame is returned unchanged.
        /// </summary>
        public static string RemoveDefaultRoslynStackTrace(string errorText)
        {
            int index = errorText.IndexOf("at Submission#0.<<Initialize>>d__0.MoveNext()");
            if (index < 0)
            {
                return errorText;
            }

            return errorText.Substring(0, index).TrimEnd();
        }

        private void LogErrors(AggregateException aggregate, IScriptErrorReporting reporter)
        {
            foreach (var exception in aggregate.InnerExceptions)
            {
                reporter.LogError(exception);
            }
        }

        /// <summary>
        /// Derives from MarshalByRefObject to meet the constraint of ExecuteIsolatedProcess; Run
        /// only forwards to the runner.
        /// </summary>
        private class IsolatedInvoker : MarshalByRefObject
        {
            public ScriptExecutionResult Run(ScriptRunnerBase runner)
            {
                return runner.Execute();
            }
        }

        public Script<object> CreateScript<T>(string code, out IEnumerable<Diagnostic> compilationErrors) where T : class
        {
            var script = CSharpScript.Create(code, _scriptOptions, typeof(T));
            // The script is returned even when compilation reports diagnostics, so callers must
            // check compilationErrors before running it.
            compilationErrors = script.Compile();

            return script;
        }

        private Microsoft.CodeAnalysis.Scripting.ScriptOptions _scriptOptions;

        private bool _executeMode = false;
        private readonly ScriptLoaderProxy _optionsBuilder;
        private readonly ILog _logger;
        private readonly IProxyFactory _factory;
    }
}
