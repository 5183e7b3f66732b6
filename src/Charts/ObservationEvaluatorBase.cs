/*
 * Base for observation evaluators that builds an expression Evaluator preloaded with the
 * observation set's values. CreateEvaluator stores all values under the vector name obs and the
 * qualifying ones under obscurrent, then adds the named numeric variables that a subclass yields
 * from GetVariableEntries. The base yields no variables, so without an override only the two
 * vectors are set.
 */
using System;
using System.Collections.Generic;
using NormeRex.Analysis.Expressions;
using NormeRex.Data.Xml;

namespace Charts
{
    internal abstract class ObservationEvaluatorBase
    {
        private readonly ObservationSet evaluatedObservationSettings;

        protected ObservationEvaluatorBase(ObservationSet evaluatedObservationSettings)
        {
            // Rejecting null here means every later CreateEvaluator call can read the set without
            // checking it.
            if (evaluatedObservationSettings == null) throw new ArgumentNullException("evaluatedObservationSettings");
            this.evaluatedObservationSettings = evaluatedObservationSettings;
        }

        protected ObservationSet EvaluatedObservationSettings
        {
            get { return evaluatedObservationSettings; }
        }

        protected Evaluator CreateEvaluator()
        {
            // Each call builds a new Evaluator, so variables added for one evaluator do not carry
            // over to the next.
            var evaluator = new Evaluator();
            evaluator.DataContext.Vectors["obs"] = EvaluatedObservationSettings.GetAllValues();
            evaluator.DataContext.Vectors["obscurrent"] = EvaluatedObservationSettings.GetQualifyingValues();
            AddVariables(evaluator);
            return evaluator;
        }

        private void AddVariables(Evaluator evaluator)
        {
            // An override that returns null is treated like one that yields nothing, so the loop
            // never enumerates null.
            var entries = GetVariableEntries() ?? new VariableEntry[0];
            foreach (var entry in entries)
                evaluator.VariableContext.AddOrUpdateVariable(entry.Name, entry.Value, false);
        }

        protected virtual IEnumerable<VariableEntry> GetVariableEntries()
        {
            yield break;
        }

        /// <summary>
        /// Immutable name and value pair for one variable handed to the evaluator; the name is not
        /// checked for null.
        /// </summary>
        protected class VariableEntry
        {
            private readonly string name;
            private readonly double value;

            public VariableEntry(string name, double value)
            {
                this.name = name;
                this.value = value;
            }

            public string Name
            {
                get { return name; }
            }

            public double Value
            {
                get { return value; }
            }
        }
    }
}
