/*
 * Builds the ribbon drop-down for adding a quality control setup. It offers two actions, creating
 * a new setup or opening an existing configuration file, and both close the drop-down when
 * invoked. The drop-down observes the QC gateway and is shown only while no setup exists.
 */
using NormeRex.Assets;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Ribbon;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class QualityControlDropDownButtonViewModel : DropDownButtonViewModel, NormeRex.PlugIns.IObserver<NormeRex.Data.Xml.QualityControl>
    {
        private readonly IDependencyContainer container;

        private readonly IDisposable qualityControlObserverHandle;

        #region Constructors

        public QualityControlDropDownButtonViewModel(IDependencyContainer container)
        {
            if (container == null) throw new ArgumentNullException(nameof(container));

            this.container = container;

            Label = "Add";
            IconSource = Actions.QcAdd;
            Items = GetItems();

            // It subscribes first and then calls OnChanged directly with the current value, so
            // availability is right from the start instead of waiting for the first change.
            qualityControlObserverHandle = QualityControlGateway.Subscribe(this);
            OnChanged(QualityControlGateway.Get());
        }

        #endregion Constructors

        #region Properties

        private IDependencyContainer Container => container;

        protected IQCGateway QualityControlGateway => Container.Resolve<IQCGateway>();

        private IReadOnlyList<RibbonButtonViewModelBase> GetItems()
        {
            return new ActionRibbonButtonViewModel[]
            {
                new QualityControlAddActionViewModel(Container, CloseDropDown),
                new QualityControlEditExistingActionViewModel(Container, CloseDropDown)
            };
        }

        private void CloseDropDown()
        {
            IsDropDownOpen = false;
        }

        private IDisposable QualityControlObserverHandle => qualityControlObserverHandle;

        #endregion Properties

        public void OnChanged(NormeRex.Data.Xml.QualityControl value)
        {
            // A null value means the protocol has no QC setup, so adding is offered; any non-null
            // setup hides the drop-down.
            IsAvailable = value == null;
        }
    }
}
