/*
 * Applies versioned migration steps to stored items. A subclass lists the item keys and reads and
 * writes the content. For each key, Migrate runs every step whose Key matches and whose version
 * range holds the original version. It passes the step the original and template content and
 * stores the result with SetMigratedContent. Steps for one key run in the order the steps sequence
 * yields them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.PlugIns.Interfaces.DataMigration
{
    public abstract class DataMigrationProcessor
    {
        private readonly Version _originalVersion;
        private readonly IEnumerable<IDataMigrationStep> _steps;

        protected DataMigrationProcessor(Version originalVersion, IEnumerable<IDataMigrationStep> steps)
        {
            // A null original version counts as 0.0, so only steps whose LowestVersion is null or
            // at most 0.0 can pass IsCompatibleStep.
            _originalVersion = originalVersion ?? new Version(0, 0);
            _steps = steps ?? throw new ArgumentNullException(nameof(steps));
        }

        public void Migrate()
        {
            foreach (var key in EnumerateKeys())
            {
                // The filter runs again for each key, so the steps sequence is enumerated once per
                // key.
                foreach (var step in _steps.Where(c => IsCompatibleStep(key, c)))
                {
                    // Content is read again for every step, so a later step sees an earlier step's
                    // output only if GetOriginalContent returns what SetMigratedContent stored.
                    var originalContent = GetOriginalContent(key);
                    var templateContent = GetTemplateContent(key);
                    var migratedContent = step.Migrate(originalContent, templateContent);

                    SetMigratedContent(key, migratedContent);
                }
            }
        }

        protected abstract IEnumerable<string> EnumerateKeys();
        protected abstract string GetOriginalContent(string key);
        protected abstract string GetTemplateContent(string key);
        protected abstract void SetMigratedContent(string key, string content);

        /// <summary>
        /// Both version bounds are inclusive and the key match ignores case. For example, with
        /// original 1.2, a step with LowestVersion 1.0, no HighestVersion and Key "Assay.xml"
        /// applies to key "assay.xml". Version treats missing parts as lower, so 1.2 is below
        /// 1.2.0.
        /// </summary>
        protected virtual bool IsCompatibleStep(string key, IDataMigrationStep step)
        {
            var originalVersion = step.LowestVersion ?? new Version(0, 0);
            if (originalVersion <= _originalVersion)
            {
                if (step.HighestVersion == null || step.HighestVersion >= _originalVersion)
                    return string.Equals(key, step.Key, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }
    }
}
