/*
 * Holds a single data certification method setting, which the shared base copies when the object
 * is cloned.
 */
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Desktop.Security
{
    public class DataCertification : CloneableConfigurationBase<DataCertification>
    {
        private DataCertificationMethod method;

        internal DataCertification()
        {
        }

        public DataCertificationMethod Method
        {
            get { return this.method; }
            set { this.method = value; }
        }

        protected override void CopyToPrivate(DataCertification target)
        {
            target.Method = this.Method;
        }
    }
}
