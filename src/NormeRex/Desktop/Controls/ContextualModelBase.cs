/*
 * Base view model that holds the protocol context and exposes its measurements and matrices to
 * derived models, which supply validation and conversion to a data model. Each property change is
 * also forwarded to a single subscribed observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight;
using NormeRex.Data;
using NormeRex.PlugIns;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop.Controls
{
    internal abstract class ContextualModelBase<T> : ViewModelBase, IDataModel<T> where T : class
    {
        public abstract ValidationResult Validate();
        public abstract T GetDataModel();


        protected ContextualModelBase(IProtocolContext context) {
            Context = context;
            // Computed once here, so later changes to the measurements do not rename it; without
            // measurements it is "Container".
            ContainerName = GetContainerName();
        }


        protected IProtocolContext Context { get; }

        protected SupportedMeasurements Measurements => Context?.Measurements;

        protected IMatrixCollection MatrixCollection => Context?.MatrixCollection;

        protected IDataObserver Observer { get; private set; }

        public string ContainerName { get; }

        private string GetContainerName() {
            return Measurements == null
                ? "Container"
                : ContainerNamingHelper.GetContainerName(Measurements.UsePlexContainers, Measurements.IsRack);
        }


        public void Subscribe(IDataObserver observer) => Observer = observer;

        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null) {
            base.RaisePropertyChanged(propertyName);
            // Runs after the normal notification. Until Subscribe is called the observer is null
            // and nothing is forwarded; a second Subscribe replaces the first observer.
            Observer?.RaiseUpdated(this);
        }

        protected bool IsValidVariable(string variable) {
            return Regex.IsMatch(variable, RegexPatterns.VariableDefinition);
        }

        protected IEnumerable<ISelectableValue> GetSelectableMatrices(Func<IMatrixFacade, bool> filter) {
            // Because this is an iterator, the check runs when the result is enumerated, not when
            // the method is called; a missing context or collection yields nothing.
            if (Context?.MatrixCollection == null) yield break;

            foreach (var facade in MatrixCollection.Where(filter)) {
                yield return new Selectable(facade.Id, facade.Name);
            }
        }
    }
}
