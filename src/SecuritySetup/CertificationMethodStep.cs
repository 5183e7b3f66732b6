/*
 * Lets the user choose how data is certified, from a fixed list of three methods: none, verified
 * and checksum. The constructor builds the list once and preselects the entry that matches the
 * method already in the shared configuration. Moving next writes the chosen method back into that
 * configuration and then navigates to the report protection step.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.Desktop.Security.SetupWizard.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace SecuritySetup
{
    internal class CertificationMethodStep : ConfigurationStepViewModelBase
    {
        /// <summary>
        /// Fixed once the constructor has run, so the same instances back both the list and the
        /// selection.
        /// </summary>
        private readonly IEnumerable<CertificationMethod> certificationMethodsField;
        private CertificationMethod selectedMethodField;

        public CertificationMethodStep(IDependencyContainer container)
            : base(container)
        {
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;

            certificationMethodsField = InitCertificationMethods();
            SelectedMethod = InitSelectedMethod();
        }

        public IEnumerable<CertificationMethod> CertificationMethods
        {
            get { return certificationMethodsField; }
        }

        public CertificationMethod SelectedMethod
        {
            get { return selectedMethodField; }
            set { selectedMethodField = value; }
        }

        private CertificationMethod[] InitCertificationMethods()
        {
            return new[]{
                            new CertificationMethod(DataCertificationMethod.None, DataCertificationMethod.None.GetDescription()),
                            new CertificationMethod(DataCertificationMethod.Verified, DataCertificationMethod.Verified.GetDescription()),
                            new CertificationMethod(DataCertificationMethod.Checksum, DataCertificationMethod.Checksum.GetDescription()),
                         };
        }

        private CertificationMethod InitSelectedMethod()
        {
            // FirstOrDefault yields null when the configured method matches no entry, and the
            // fallback then picks the first entry, None; First cannot fail here because the list
            // always holds three items.
            CertificationMethod method = CertificationMethods.FirstOrDefault(CertificationMethodIs);
            if (method == null)
                method = CertificationMethods.First();

            return method;
        }

        protected override void DoMoveNext()
        {
            // Only the enum value is stored in the configuration; the description is display text.
            Configuration.DataCertification.Method = SelectedMethod.DataCertificationMethod;
            RaiseNavigatingTo(StepFactory.Create<ReportProtectionStep>());
        }

        private bool CertificationMethodIs(CertificationMethod method)
        {
            return method.DataCertificationMethod == Configuration.DataCertification.Method;
        }
    }
}
