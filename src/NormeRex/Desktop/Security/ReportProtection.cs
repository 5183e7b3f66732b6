namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// Whether Word and Excel reports are protected, and whether Word protects only the report
    /// elements or the whole document.
    /// </summary>
    public class ReportProtection : CloneableConfigurationBase<ReportProtection>
    {
        private bool enabled;
        private bool wordProtectReportElementsOnly;

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        public bool WordProtectReportElementsOnly
        {
            get { return this.wordProtectReportElementsOnly; }
            set { this.wordProtectReportElementsOnly = value; }
        }

        protected override void CopyToPrivate(ReportProtection target)
        {
            target.Enabled = this.Enabled;
            target.WordProtectReportElementsOnly = this.WordProtectReportElementsOnly;
            target.Password = this.Password;
        }

        /// <summary> The password Excel and Word reports are protected with. </summary>
        public string Password { get; set; }
    }
}
