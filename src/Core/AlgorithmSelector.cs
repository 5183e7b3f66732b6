/*
 * Maps each FillDirection to a factory delegate for one of two abstract generator creators, which
 * subclasses supply. Resolve looks up the direction and calls its factory.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    internal abstract class AlgorithmSelector
    {
        protected abstract ISampleGenerator CreatePrimary();
        protected abstract ISampleGenerator CreateSecondary();

        private readonly Dictionary<FillDirection, Func<ISampleGenerator>> _algorithms = new Dictionary<FillDirection, Func<ISampleGenerator>>();

        /// <summary>
        /// The constructor only binds delegates and calls no override, so each Resolve still runs
        /// the subclass's creator and gets a new generator; an unregistered direction makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        protected AlgorithmSelector()
        {
            Algorithms.Add(FillDirection.Horizontal, new Func<ISampleGenerator>(CreatePrimary));
            Algorithms.Add(FillDirection.Vertical, new Func<ISampleGenerator>(CreateSecondary));
        }

        private Dictionary<FillDirection, Func<ISampleGenerator>> Algorithms => _algorithms;

        public ISampleGenerator Resolve(FillDirection direction) => Algorithms[direction].Invoke();
    }
}
