using NormeRex.PlugIns;
using NormeRex.Desktop.Analysis.Models;

namespace ImportWizard
{
    /// <summary>
    /// Adds no members of its own; all analysis-section behaviour comes from AssaySectionViewModel,
    /// built from the container and config section.
    /// </summary>
    internal class AnalysisSection : AssaySectionViewModel
    {
        /// <summary>
        /// Constructor
        /// Need to overwrite it and initialize the dependency container
        /// </summary>
        /// <param name="dependencyContainer"> Dependency Container </param>
        protected AnalysisSection(IDependencyContainer dependencyContainer, ConfigSectionBase configSection) : base(dependencyContainer, configSection) {
        }
    }
}
