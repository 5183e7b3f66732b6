using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Xml;
using NormeRex.Desktop.QuickProtocolEditor.Core;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;

namespace NormeRex.Desktop.QuickProtocolEditor.Helpers
{   
    /// <summary>
    /// Helper for QuiPE Data Hub.
    /// </summary>
    public static class QuiPeDataHubHelper
    {        
        /// <summary>
        /// Tries to initialize QuiPE Data Hub.
        /// </summary>
        /// <param name="container"><see cref="IDependencyContainer"/></param>
        /// <param name="sourceFilePath">Path of the source file.</param>
        /// <param name="errorMessage">Error message if any.</param>
        /// <returns>Returns <see cref="true"/> if Data Hub was successfully initialized, returns <see cref="false"/> in case of any error.</returns>
        public static bool TryInitializeDataHub (IDependencyContainer container, string sourceFilePath, out string errorMessage)
        {
            // Resolving the log here means a null container throws instead of returning false.
            var log = container.Resolve<ILog>();
            log.Debug("QuiPEDataHub initialization started.");
            
            // Success is judged by the error message, not by a null protocol, because LoadPackage
            // sets a message on every failure path.
            var protocol = ProtocolPackageHelper.LoadPackage(container, sourceFilePath, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            QuickProtocolEditorDataHub dataHub;
            try
            {
                // NotSupportedException carries a message meant for the user; any other exception
                // is replaced with a generic message and logged.
                dataHub = new QuickProtocolEditorDataHub(container, protocol, sourceFilePath);
            }
            catch (NotSupportedException e)
            {
                log.Debug(e.Message, e);
                errorMessage = e.Message;
                // The data hub was not created, so the unpacked protocol has to be disposed here.
                protocol.Dispose();
                return false;
            }
            catch (Exception e)
            {
                log.Debug("Critical error occurred in the application.", e);
                errorMessage = "Critical error occurred in the application. Please see details in a log file.";
                protocol.Dispose();
                return false;
            }

            // Only a protocol with editable values is registered in the container; otherwise it is
            // disposed and the call fails.
            if (dataHub.IsProtocolAvailableForEdit())
            {
                container.RegisterInstance<QuickProtocolEditorDataHub>(dataHub);
                log.Debug("QuiPEDataHub was successfully initialized.");
                return true;
            }
            else
            {
                errorMessage = "This protocol does not contain any parameters available for quick-edit.";
                log.Debug("DataHub was not initialized. Error: " + errorMessage);
                protocol.Dispose();
                return false;
            }   
        }

        /// <summary>
        /// Gets a collection of macros from the provided <see cref="MatrixTransformAnalysis"/> configuration model.
        /// </summary>
        /// <param name="mtaConfig">MTA configuration model.</param>
        /// <returns>Returns a collection of macros from the provided <see cref="MatrixTransformAnalysis"/> configuration model.</returns>
        public static MatrixTransformAnalysisMacro[] GetMtaMacros(this MatrixTransformAnalysis mtaConfig)
        {
            // A null config or null macro list gives an empty array, so callers never get null.
            return mtaConfig?.Macros ?? new MatrixTransformAnalysisMacro[0];
        }

        /// <summary>
        /// Gets indexed STD curves from the provided <see cref="MatrixTransformAnalysis"/> configuration model.
        /// </summary>
        /// <param name="mtaConfig">MTA configuration model.</param>
        /// <returns>Returns indexed STD curves from the provided <see cref="MatrixTransformAnalysis"/> configuration model.</returns>
        public static Dictionary<int, Transform> GetIndexedScf(this MatrixTransformAnalysis mtaConfig)
        {
            Dictionary<int, Transform> stdCurves = new Dictionary<int, Transform>();
            // A Transforms element with no Transform entries gives an empty result, the same as a
            // null Transforms element.
            if (mtaConfig?.Transforms == null || !mtaConfig.Transforms.Transform.Any())
            {
                return stdCurves;
            }

            for (int i = 0; i < mtaConfig.Transforms.Transform.Length; i++)
            {
                Transform transform = mtaConfig.Transforms.Transform[i];
                if (transform.ClassName == ClassName.StandardCurveFit)
                {
                    // Keys are one-based positions among all transforms, not only standard curve
                    // fits. If only the second transform is one, the result is {2: transform}.
                    stdCurves.Add(i + 1, transform);
                }
            }

            return stdCurves;
        }
    }
}
