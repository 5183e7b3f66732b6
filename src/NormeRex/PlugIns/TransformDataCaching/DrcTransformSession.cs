using System;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.TransformDataCaching
{
    /// <summary>
    /// The transform session data model for DRC.
    /// </summary>
    public class DrcTransformSession : TransformSessionBase<DrcTransformData>
    {
        private readonly DoseResponseCurvesSettings _settings;

        /// <summary>
        /// Initializes the <see cref="DrcTransformSession"/> model.
        /// </summary>
        /// <param name="zTransformIndex">The index of the transform.</param>
        /// <param name="settings">The DRC settings.</param>
        public DrcTransformSession(int zTransformIndex, DoseResponseCurvesSettings settings)
            : base(zTransformIndex)
        {
            // Settings are required because reporting reads them for every DRC data entry in this
            // session.
            _settings = settings ?? throw new ArgumentNullException("settings");
        }

        /// <summary>
        /// Gets the settings of the transform.
        /// </summary>
        public DoseResponseCurvesSettings Settings
        {
            get { return _settings; }
        }
    }
}
