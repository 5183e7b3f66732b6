using System;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns.LayoutRendering;

namespace NormeRex.UserLayout.Selector
{
	/// <summary>
	/// Class that contains the Visual UserLayout options settings.
	/// </summary>
	public class VisualUserLayoutSettings : IEquatable<VisualUserLayoutSettings>
	{
        #region Private members
		BaseLayout userLayout;
		PositionType positionType;
		float minimumPreviewFontSize;
		string fontFamily;
		bool usePositionHeaders;
		bool isLocked;
        /// <summary>
        /// These defaults take effect when a caller leaves the property unset: labels with
        /// formatted factors, and previews only for layouts with several containers.
        /// </summary>
        FactorDisplay factorDisplay = FactorDisplay.BracketedRatio;
        PreviewMode previewMode = PreviewMode.MultiOnly;
        /// <summary>
        /// Starts empty rather than null, so Caption reads as empty until a caller sets it.
        /// </summary>
        string caption = string.Empty;
        #endregion

	    #region Public Accessors

		/// <summary>
		/// Gets or sets the user layout.
		/// </summary>
		/// <value>Is of type <see cref="BaseLayout" />.</value>
		public BaseLayout UserLayout
		{
			get { return userLayout; }
			set { userLayout = value; }
		}

        /// <summary>
        /// Gets or sets the factor display.
        /// </summary>
        /// <value>The factor display.</value>
		public FactorDisplay FactorDisplay
		{
            get { return factorDisplay; }
            set { factorDisplay = value; }
		}

		/// <summary>
		/// Gets or sets the type of the position.
		/// </summary>
		/// <value>Is of type <see cref="PositionType" />.</value>
		public PositionType PositionType
		{
			get { return positionType; }
			set { positionType = value; }
		}

		/// <summary>
		/// Gets or sets the size of the minimum preview font.
		/// </summary>
		/// <value>The size of the minimum preview font.</value>
		public float MinimumPreviewFontSize
		{
			get { return minimumPreviewFontSize; }
			set { minimumPreviewFontSize = value; }
		}

		/// <summary>
		/// Gets or sets the font family name.
		/// </summary>
		/// <value>The font family name.</value>
		public string FontFamily
		{
			get { return fontFamily; }
			set { fontFamily = value; }
		}

        /// <summary>
        /// Gets or sets the preview mode.
        /// </summary>
        /// <value>The mode.</value>
		public PreviewMode PreviewMode
		{
            get { return previewMode; }
            set { previewMode = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use the position headers or not.
		/// </summary>
		/// <value><c>true</c> if to use the position headers; otherwise, <c>false</c>.</value>
		public bool UsePositionHeaders 
		{
			get { return usePositionHeaders; }
			set { usePositionHeaders = value; }
		}

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption text.</value>
        public string Caption 
        {
            get { return caption; }
            set { caption = value; }
        }

		///<summary>
		///Checks for the given <see cref="bool">value</see> to whether to allow to delete this user layout.
		///</summary>
        ///<returns><b>true</b> to do not allow to delete this user layout, otherwise <b>false</b>.</returns>
		public bool IsLocked
		{
			get { return isLocked; }
			set { isLocked = value; }
		}
        #endregion

        #region IEquatable<VisualUserLayoutSettings> Members Implementation

        /// <summary>
        /// Determines whether the specified <see cref="VisualUserLayoutSettings"/> is equal to the current <see cref="VisualUserLayoutSettings"/>.
        /// </summary>
        /// <param name="other">The <see cref="VisualUserLayoutSettings"/> to compare with the current <see cref="VisualUserLayoutSettings"/>.</param>
        /// <returns><b>true</b> if the specified <see cref="VisualUserLayoutSettings"/> is equal to the current <see cref="VisualUserLayoutSettings"/>, otherwise <b>false</b>.</returns>
        public bool Equals(VisualUserLayoutSettings other)
        {
            // UserLayout is compared by reference, so two equal-looking layouts held in different
            // objects count as different. Floats use exact equality.
            return
                other != null &&
                string.Equals(Caption, other.Caption) &&
                string.Equals(FontFamily, other.FontFamily) &&
                PositionType == other.PositionType &&
                FactorDisplay == other.FactorDisplay && 
                other.UserLayout == UserLayout &&
                PreviewMode == other.PreviewMode && 
                UsePositionHeaders == other.UsePositionHeaders &&
                MinimumPreviewFontSize == other.MinimumPreviewFontSize;
        }
        #endregion
	}
}
