/*
 * Holds the view models for a measurement's matrices and a container list, and coordinates matrix
 * selection and a shared arrangement. Init must run before Matrices has content. It detaches
 * handlers from the old matrices, builds one CellsMatrixViewModel per matrix with a distinct
 * color, imports references from the first container by position, and selects the first matrix.
 * Arrangement events from any matrix are relayed through
 * SelectedMatrixArrangementChanging/Changed. While IsArrangementShared is on, the selected
 * matrix's arrangement index is copied to every matrix. Export writes all matrices back under one
 * container.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NormeRex.Desktop.Wizard.Steps
{
	public class CellsReferencesCollectionViewModel : ObservableObject
	{
		#region Constructors

		public CellsReferencesCollectionViewModel()
		{
			// Starts with one entry, so that setting the index to 0 on the next step can select
			// it.
			this.containers = new ObservableCollection<string>
			{
				"Container 1"
			};

			// The index setter ignores out-of-range values, so this works only because the list is
			// non-empty.
			this.SelectedContainerIndex = 0;

			this.addContainerCommand = new RelayCommand(this.ExecuteAddContainer, this.CanExecuteAddContainer);
			this.removeContainerCommand = new RelayCommand(this.ExecuteRemoveContainer, this.CanExecuteRemoveContainer);
		}

		#endregion

		#region Properties

		public IEnumerable<CellsMatrixViewModel> Matrices { get { return this.matrices; } }

		public CellsMatrixViewModel SelectedMatrix
		{
			get { return this.selectedMatrix; }
			private set
			{
				// Set returns true only when the value actually changes, so the index notification
				// is not raised for a repeated assignment.
				if (Set(ref this.selectedMatrix, value))
				{
					RaisePropertyChanged(() => this.SelectedMatrixIndex);
				}
			}
		}

		public int SelectedMatrixIndex
		{
			get
			{
				// Returns -1 while nothing is selected, for example before Init.
				return this.matrices.IndexOf(this.SelectedMatrix);
			}
			set
			{
				// Out-of-range values, including -1, leave the selection unchanged. After Init
				// with zero matrices, selecting index 0 therefore does nothing.
				if (value > -1 && value < this.matrices.Count)
				{
					this.SelectedMatrix = this.matrices[value];
				}
			}
		}

		public bool IsArrangementShared
		{
			get { return this.isArrangementShared; }
			set
			{
				// Synchronisation runs even when the value is unchanged. Turning sharing on copies
				// the selected matrix's arrangement to all matrices; turning it off leaves them as
				// they are.
				Set(ref this.isArrangementShared, value);
				this.SynchronizeSelectedArrangementAcrossMatrices();
			}
		}

		public bool IsArrangementSharedVisible
		{
			// The toggle is only meaningful with two or more matrices. Init raises its change
			// notification because the count changes only there.
			get { return this.matrices.Count > 1; }
		}

		public IEnumerable<string> Containers { get { return this.containers;} }

		public string SelectedContainer
		{
			get { return this.selectedContainer; }
			private set
			{
				if (Set(ref this.selectedContainer, value))
				{
					RaisePropertyChanged(() => this.SelectedContainerIndex);
				}
			}
		}

		public int SelectedContainerIndex
		{
			get
			{
				return this.containers.IndexOf(this.SelectedContainer);
			}
			set
			{
				if (value > -1 && value < this.containers.Count)
				{
					this.SelectedContainer = this.containers[value];
				}
			}
		}

		public bool CanAddContainer { get { return this.CanExecuteAddContainer(); } }
		public bool CanRemoveContainer { get { return false; } }

		public RelayCommand AddContainerCommand { get { return this.addContainerCommand; } }
		public RelayCommand RemoveContainerCommand { get { return this.removeContainerCommand; } }

		#endregion

		#region Methods
		private bool CanExecuteRemoveContainer()
		{
			// Removal is allowed only while at least two containers exist.
			return this.containers.Count > 1;
		}

		private void ExecuteRemoveContainer()
		{
			this.RemoveContainerCommand.RaiseCanExecuteChanged();
			RaisePropertyChanged(nameof(this.CanRemoveContainer));
		}

		private bool CanExecuteAddContainer()
		{
			return true;
		}

		private void ExecuteAddContainer()
		{
		}

		public void Init(SupportedMeasurements measurements, CellsReferences references)
		{
			// Handlers must be detached before Clear, because afterwards the old matrices are
			// unreachable from here but would still call into this instance.
			this.UnsubscribeMatrixEvents();
			this.matrices.Clear();
			this.InitializeMatrices(measurements);
			// Import runs after the matrices are built, because it looks them up by position in
			// this.matrices.
			this.LoadMatricesReferences(references);
			this.SelectedMatrixIndex = 0;
			RaisePropertyChanged(() => this.IsArrangementSharedVisible);
		}

		private void LoadMatricesReferences(CellsReferences references)
		{
			// Null references, a null Containers list or an empty one leave every matrix at its
			// defaults.
			if (references?.Containers?.Any() ?? false)
			{
				for (int m = 0; m < this.matrices.Count; m++)
				{
					var matrix = this.matrices[m];
					// Only the first container is read, and matrix m takes the m-th entry. With 3
					// matrices and 2 entries, the first two are imported and the loop stops at the
					// third.
					var matrixReferences = references.Containers[0].Matrices.ElementAtOrDefault(m);

					if (matrixReferences is null)
					{
						break;
					}

					matrix.Import(matrixReferences);
				}
			}
		}

		private void InitializeMatrices(SupportedMeasurements measurements)
		{
			var matrices = measurements.GetAllMatrices();
			// One color per matrix, index-aligned with the matrices below.
			var colors = ColorHelper.UniqueColors(matrices.Count()).ToArray();

			for (int i = 0; i < matrices.Count(); i++)
			{
				var matrix = new CellsMatrixViewModel(measurements, matrices[i], colors[i]);
				this.SubscribeMatrixEvents(matrix);

				this.matrices.Add(matrix);
			}
		}

		private void UnsubscribeMatrixEvents()
		{
			foreach (var matrix in this.matrices)
			{
				this.UnsubscribeMatrixEvents(matrix);
			}
		}

		private void SubscribeMatrixEvents(CellsMatrixViewModel matrix)
		{
			matrix.ArrangementChanging += this.OnSelectedMatrixArrangementChanging;
			matrix.ArrangementChanged += this.OnSelectedMatrixArrangementChanged;
		}

		private void UnsubscribeMatrixEvents(CellsMatrixViewModel matrix)
		{
			matrix.ArrangementChanging -= this.OnSelectedMatrixArrangementChanging;
			matrix.ArrangementChanged -= this.OnSelectedMatrixArrangementChanged;
		}

		private void OnSelectedMatrixArrangementChanging()
		{
			this.RaiseSelectedMatrixArrangementChanging();
		}

		private void OnSelectedMatrixArrangementChanged()
		{
			// Synchronising before raising Changed means listeners already see the aligned
			// arrangements.
			this.SynchronizeSelectedArrangementAcrossMatrices();

			this.RaiseSelectedMatrixArrangementChanged();
		}

		private void RaiseSelectedMatrixArrangementChanging()
		{
			this.SelectedMatrixArrangementChanging?.Invoke();
		}

		private void RaiseSelectedMatrixArrangementChanged()
		{
			this.SelectedMatrixArrangementChanged?.Invoke();
		}

		private void SynchronizeSelectedArrangementAcrossMatrices()
		{
			// SelectedMatrix is null before Init or when there are no matrices, and then nothing
			// is copied.
			if (this.IsArrangementShared && this.SelectedMatrix != null)
			{
				foreach (var matrix in Matrices)
				{
					matrix.SelectedArrangementIndex = this.SelectedMatrix.SelectedArrangementIndex;
				}
			}
		}

		/// <summary>
		/// Always emits exactly one container, whatever Containers holds. Matrices stay in list
		/// order, which is the order LoadMatricesReferences uses to match them on import.
		/// </summary>
		public CellsReferences Export() => new CellsReferences
		{
			Containers = new[]
			{
				new ContainerCellsReferences
				{
					Matrices = this.Matrices.Select(m => m.Export()).ToArray()
				}
			}
		};

		public string GetCurrentColor()
		{
			// Null when no matrix is selected.
			return this.SelectedMatrix?.Color;
		}

		public event Action SelectedMatrixArrangementChanging;
		public event Action SelectedMatrixArrangementChanged;

		#endregion

		#region Fields

		private readonly RelayCommand addContainerCommand;
		private readonly RelayCommand removeContainerCommand;

		private readonly ObservableCollection<CellsMatrixViewModel> matrices = new ObservableCollection<CellsMatrixViewModel>();
		private CellsMatrixViewModel selectedMatrix;
		private readonly ObservableCollection<string> containers;
		private string selectedContainer;
		/// <summary>
		/// Sharing is on by default.
		/// </summary>
		private bool isArrangementShared = true;

		#endregion
	}
}
