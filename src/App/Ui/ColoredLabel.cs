namespace App.Ui
{
    using System.Windows.Media;

    /// <summary>
    /// Plain mutable holder with no validation or change notification, so bound views do not
    /// refresh when a property is set after binding.
    /// </summary>
    internal class ColoredLabel
    {        
        private string text;

        /// <summary>
        /// May be null; nothing here supplies a default brush.
        /// </summary>
        private Brush color;

        /// <summary>
        /// Defaults to false, so no icon is shown until set.
        /// </summary>
        private bool hasIcon;

        /// <summary>
        /// Gets or sets Icon text
        /// </summary>
        public string Text { 
            get
            {
                return this.text;
            }

            set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// Gets or sets Icon color
        /// </summary>
        public Brush Color
        {
            get
            {
                return this.color;
            }

            set
            {
                this.color = value;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether Icon requested
        /// </summary>
        public bool HasIcon 
        { 
            get
            {
                return this.hasIcon;
            }

            set
            {
                this.hasIcon = value;
            }
        }
    }
}
