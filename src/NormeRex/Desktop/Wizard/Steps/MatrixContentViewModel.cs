/*
 * Base for matrix content view models. It holds the measurements, declares Parameters and Export
 * for subclasses, and offers a create-parameter command. Running the command calls the overridable
 * CreateParameter and then notifies the single handler registered through
 * SubscribeToCollectionChanged. Position labels are built by PositionHelpers from the matrix
 * Width.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
	public abstract class MatrixContentViewModel : ObservableObject
	{
		#region Constructors
		protected MatrixContentViewModel(SupportedMeasurements measurements)
		{
			this.measurements = measurements ?? throw new ArgumentNullException(nameof(measurements));
			// The false argument is MvvmLight's keepTargetAlive flag, so the command keeps only a
			// weak reference to its target. No CanExecute predicate is given.
			this.createParameterCommand = new RelayCommand(this.ExecuteCreateParameter, false);
		}
		#endregion

		#region Properties
		protected SupportedMeasurements Measurements { get { return this.measurements; } }


		public abstract IReadOnlyCollection<CellsParameterViewModel> Parameters { get; }

		public virtual bool CanEditParameters { get { return false; } }
		public virtual string CreateParameterCommandName { get { return null; } }
		public RelayCommand CreateParameterCommand { get { return this.createParameterCommand; } }
		private Action ParameterCollectionChangedHandler { get; set; }

		#endregion

		#region Methods
		private void ExecuteCreateParameter()
		{
			this.CreateParameter();

			// The handler is notified even when CreateParameter is not overridden and added
			// nothing.
			this.RaiseParameterCollectionChanged();
		}
		public void SubscribeToCollectionChanged(Action handler)
		{
			// Replaces any earlier handler, so only the most recent subscriber is notified.
			this.ParameterCollectionChangedHandler = handler;
		}

		private void RaiseParameterCollectionChanged()
		{
			this.ParameterCollectionChangedHandler?.Invoke();
		}

		protected virtual void CreateParameter()
		{
			// To be overriden
		}

		public abstract MatrixReferencesBase Export();
		/// <summary>
		/// Both indices are zero-based positions, and their ids are joined by " -&gt; ".
		/// </summary>
		protected string GetPositionRange(int zStartPositionIndex, int zEndPositionIndex) => $"{this.GetPositionId(zStartPositionIndex)} -> {this.GetPositionId(zEndPositionIndex)}";
		protected string GetPositionId(int index) => PositionHelpers.GetPositionId(index, this.Measurements.Width);
		#endregion

		#region Fields
		private readonly SupportedMeasurements measurements;
		private readonly RelayCommand createParameterCommand;
		#endregion
	}
}
