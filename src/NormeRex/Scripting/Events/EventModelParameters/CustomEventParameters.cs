/*
 * Extends the shared event parameters with three plug-in operation references for calculation,
 * custom groups and measurements; each is a plain settable slot that stays null until something
 * assigns it.
 */
namespace NormeRex.Scripting.Events.EventModelParameters
{
    using NormeRex.PlugIns.Interfaces;

    public class CustomEventParameters : EventParametersBase
    {
        private ICalculateOperation _calculateOperation;
        private ICustomGroupOperations _customGroupOperations;
        private IMeasurementsOperations _measurementsOperations;

        /// <summary>
        /// This public parameterless constructor lets IEventParametersSource.GetEventParameters
        /// create the type through its new() constraint; it sets nothing, inherited members
        /// included.
        /// </summary>
        public CustomEventParameters()
        {
        }

        public ICalculateOperation CalculateOperation
        {
            get
            {
                return _calculateOperation;
            }
            set
            {
                _calculateOperation = value;
            }
        }

        public ICustomGroupOperations CustomGroupOperations
        {
            get
            {
                return _customGroupOperations;
            }
            set
            {
                _customGroupOperations = value;
            }
        }

        public IMeasurementsOperations MeasurementsOperations
        {
            get
            {
                return _measurementsOperations;
            }
            set
            {
                _measurementsOperations = value;
            }
        }
    }
}
