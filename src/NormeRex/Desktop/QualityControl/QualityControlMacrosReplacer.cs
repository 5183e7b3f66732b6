/*
 * Expands macros in place in a quality-control settings object, using bundles from a root macro
 * source given at construction. ApplyMacros first handles files: the folder is rewritten as a path
 * and the search pattern as a file name. It then rewrites each observation's target, specified SD
 * and sheet name. Every helper asks the source for a new bundle through a context from
 * KnownMacroContexts, so nothing is cached between calls.
 */
#pragma warning disable 1591

namespace NormeRex.Desktop.QualityControl
{
    using System;
    using NormeRex.Data.Xml;
    using NormeRex.Macro;
    using NormeRex.Macro.Desktop;

    public class QualityControlMacrosReplacer
    {
        private readonly IRootMacroSource rootMacroSource;

        public QualityControlMacrosReplacer(IRootMacroSource macroSource)
        {
            // A null source is rejected here, so the later GetMacros calls never run against null.
            rootMacroSource = macroSource ?? throw new ArgumentNullException(nameof(macroSource));
        }

        private IRootMacroSource MacroSource
        {
            get
            {
                return rootMacroSource;
            }
        }

        public void ApplyMacros(QualityControl qcSettings)
        {
            // Null settings are ignored silently rather than raising.
            if (qcSettings == null)
            {
                return;
            }

            this.ApplyFileMacros(qcSettings);
            this.ApplyObservationMacros(qcSettings);
        }

        private void ApplyFileMacros(QualityControl qcSettings)
        {
            // The path bundle is fetched before the Files check, so the source is queried even
            // when there is no Files section.
            var pathMacros = GetPathMacros();

            if (qcSettings.Files == null)
            {
                return;
            }

            qcSettings.Files.Folder = pathMacros.ReplacePath(qcSettings.Files.Folder);
            // The search pattern uses the common bundle, not the path-only bundle used for the
            // folder.
            qcSettings.Files.Search = MacroReplacementExtensions.ReplaceFileName(GetCommonMacros(), qcSettings.Files.Search);
        }

        private void ApplyObservationMacros(QualityControl qcSettings)
        {
            IMacroBundle macros = GetCommonMacros();
            // A missing observations array is treated as empty, so the loop does nothing.
            ObservationSettings[] observationses = qcSettings.Observations ?? new ObservationSettings[] { };
            foreach (ObservationSettings observationse in observationses)
            {
                observationse.Target = MacroReplacementExtensions.Replace(macros, observationse.Target);
                observationse.SpecifiedSD = MacroReplacementExtensions.Replace(macros, observationse.SpecifiedSD);
                observationse.SheetName = MacroReplacementExtensions.Replace(macros, observationse.SheetName);
            }
        }

        private IMacroBundle GetPathMacros()
        {
            return MacroSource.GetMacros(KnownMacroContexts.GetPathMacroContext());
        }

        private IMacroBundle GetCommonMacros()
        {
            return MacroSource.GetMacros(KnownMacroContexts.GetCommonMacroContext());
        }
    }
}

#pragma warning restore 1591
