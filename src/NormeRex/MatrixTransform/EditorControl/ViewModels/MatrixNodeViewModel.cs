/*
 * View model for one matrix node in a tree: it holds an id, a name and a zero-based position, and
 * keeps its labels in step with the hub. The constructor subscribes three hub events, and
 * DisposeExecute removes the same three. Id and name changes arrive as dictionaries keyed by the
 * node's current Id, so an id remap must reach the node before a name update keyed by the new id
 * can match. Display names prefer the hub's name over the local one. Equality and hashing use Id
 * alone.
 */
using System;
using System.ComponentModel;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	internal class MatrixNodeViewModel : SourcedViewModelBase, IMatrixNode, IEquatable<MatrixNodeViewModel>
	{
		private string _name;
		private int _zIndex;
		private string _letterIndex;
		private bool _isSelected;
		
		public MatrixNodeViewModel(IDependencyContainer container, string id, string name, int zIndex = -1, bool isFieldData = false)
			: base(container)
		{
			Id = id;
			_name = name;
			_zIndex = zIndex;
			IsFieldData = isFieldData;
			
			if (IsFieldData)
			{
				// zIndex + 1 turns the zero-based position into a one-based row before it is
				// converted; with the default zIndex of -1 this passes 0.
				LetterIndex = PositionHelpers.GetRowStringRepresentation(zIndex + 1);
			}

			Hub.MatrixIdUpdated += HubMatrixIdUpdated;
			
			Hub.MatrixNameUpdated += HubMatrixNameUpdated;

			Hub.MatrixCollectionUpdated += OnMatrixCollectionUpdated;
		}

		/// <summary>
		/// Combines the one-based index with the resolved name: stored position 2, no hub name and
		/// Name "Blank" gives "3. Blank".
		/// </summary>
		public string DisplayName => $"{Index}. {ShortDisplayName}";
		private bool IsFieldData { get; }

		public string ShortDisplayName => GetResolvedMatrixName();

		public string Name
		{
			get => _name;
			set
			{
				if (_name == value)
					return;
				Set(ref _name, value);

				// Runs only after a real change, because of the early return above, so unchanged
				// names raise no display notifications.
				RaiseNameUpdated();
			}
		}

		public int Index
		{
			// Index is one-based, so a stored position of 0 reads as 1.
			get => _zIndex + 1;
			set
			{
				if (_zIndex == value)
					return;

				Set(ref _zIndex, value);
				RaisePropertyChanged(nameof(StrIndex));

				RaiseNameUpdated();
			}
		}

		public string LetterIndex
		{
			get => _letterIndex;
			set
			{
				if (_letterIndex == value)
					return;

				Set(ref _letterIndex, value);
				RaisePropertyChanged(() => StrIndex);
			}
		}

		/// <summary>
		/// Field-data nodes show their letter label; all others show the one-based number.
		/// </summary>
		public string StrIndex => IsFieldData ? LetterIndex : Index.ToString();

		public bool IsSelected
		{
			get => _isSelected;

			set
			{
				if (_isSelected == value)
				{
					return;
				}

				Set(ref _isSelected, value);
			}
		}
		public string Id { get; private set; }

		/// <summary>
		/// A collection change can alter the names the hub resolves, so both display names are
		/// re-announced.
		/// </summary>
		private void OnMatrixCollectionUpdated(object sender, EventArgs e)
		{
			RaiseNameUpdated();
		}

		/// <summary>
		/// Only ids present in the remap dictionary change; Id is also the key for later name
		/// lookups and for equality.
		/// </summary>
		private void HubMatrixIdUpdated(object sender, MatricesIdsUpdatedEventArgs e)
		{
			if (!e.UpdatedMatricesIds.ContainsKey(Id))
				return;
			Id = e.UpdatedMatricesIds[Id];
		}

		private void HubMatrixNameUpdated(object sender, MatricesNamesUpdatedEventArgs e)
		{
			if (!e.UpdatedMatricesNames.ContainsKey(Id))
				return;
			// Goes through the Name setter so that display-name notifications fire.
			Name = e.UpdatedMatricesNames[Id];
		}

		public override void SetIsReadOnly(bool isReadOnly)
		{
			// Do nothing since matrices never allow editing permission.
		}

		private string GetResolvedMatrixName()
		{
			// A non-null hub name always wins; the local Name is only a fallback.
			string name = Hub.GetMatrixNameBase(Id);
			if (name == null)
			{
				name = Name;
			}
			return name;
		}

		private void RaiseNameUpdated()
		{
			RaisePropertyChanged(nameof(ShortDisplayName));
			RaisePropertyChanged(nameof(DisplayName));
		}

		public bool Equals(MatrixNodeViewModel other)
		{
			// If parameter is null, return false.
			if (other is null)
				return false;

			// Optimization for a common success case.
			if (ReferenceEquals(this, other))
				return true;
			return string.Equals(Id, other.Id);

		}

		public override bool Equals(object obj)
		{
			// If parameter is null, return false.
			if (obj is null)
				return false;

			// Optimization for a common success case.
			if (ReferenceEquals(this, obj))
				return true;

			// If run-time types are not exactly the same, return false.
			if (obj.GetType() != GetType())
				return false;

			return Equals(obj as MatrixNodeViewModel);
		}

		public override int GetHashCode()
		{
			// A null Id hashes to 0, matching string.Equals treating two null Ids as equal.
			return Id?.GetHashCode() ?? 0;
		}

		/// <summary>
		/// Hub delegates hold references to this node, so without this the node keeps reacting to
		/// hub events after disposal.
		/// </summary>
		protected override void DisposeExecute()
		{
			// remove event handlers
			Hub.MatrixIdUpdated -= HubMatrixIdUpdated;
			Hub.MatrixNameUpdated -= HubMatrixNameUpdated;
			Hub.MatrixCollectionUpdated -= OnMatrixCollectionUpdated;
		}
	}
}
