/*
 * Provides the fixed set of assemblies and namespace imports that scripts start with. Both are
 * exposed as static arrays built once when the class is first used.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Scripts;
using Position = NormeRex.Data.Xml.Position;

namespace NormeRex.Scripting
{
    /// <summary>
    /// Both properties return the same array instance on every call, so any change a caller makes
    /// to an element is seen by every later caller.
    /// </summary>
    public static class DefaultReferences
    {
        /// <summary>
        /// Each entry is reached through a type it contains, so the list follows wherever that type
        /// is compiled.
        /// </summary>
        private static readonly Assembly[] assemblies = new[]
        {
            typeof(Console).Assembly, // mscorlib
            typeof(ListDictionary).Assembly,
            typeof(Queryable).Assembly, // System.Core
            typeof(ScriptingHost).Assembly,
            typeof(Position).Assembly,
            // typeof(PmcExtensions).Assembly, in the one library its assembly is ScriptingHost's (above)
            typeof(AdviceMessageManager).Assembly,
            typeof(global::NormeRex.PlugIns.Saam.PluginSaamMessageInfo).Assembly, // the Saam contracts; their SaamMessage stands nowhere
            // typeof(MatrixCollection).Assembly, comes with Assays (the one library, as above)
            // typeof(ContextualEvaluator).Assembly, comes with AnalysisEvaluation (the one library, as above)
            typeof(Evaluator).Assembly
        };

        /// <summary>
        /// Namespace names given as plain strings; a missing namespace is not noticed until a
        /// script is built with these imports.
        /// </summary>
        private static readonly string[] namespaces = new[]
        {
            "System",
            "System.Collections",
            "System.Collections.Generic",
            "System.IO",
            "System.Linq",
            "System.Text",
            "NormeRex.Data",
            "NormeRex.Data.Layout",
            "NormeRex.Data.Pmc",
            "NormeRex.Data.Persistence",
            "NormeRex.Data.Roslyn",
            "NormeRex.Data.Xml",
            "NormeRex.PlugIns",
            "NormeRex.PlugIns.Saam",
            "NormeRex.PlugIns.Expressions",
            "NormeRex.PlugIns.Scripts",
            "NormeRex.PlugIns.Scripts.Events",
            "NormeRex.PlugIns.Scripts.ReportModels",
            "NormeRex.Analysis.Expressions"
        };

        public static Assembly[] Assemblies => assemblies;

        public static string[] Namespaces => namespaces;
    }
}
