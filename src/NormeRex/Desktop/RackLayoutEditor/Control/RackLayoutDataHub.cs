/*
 * Central hub for the rack layout editor: it holds the current layout XML string plus three view
 * models (sample grid, undo/redo, suppress flag) and routes each public operation to the matching
 * view model. After that work finishes, it raises a dedicated event, so handlers see the updated
 * state. XmlSource is the shared state: TogglePreview, AddSamples and FillGroupSequence each
 * deserialize whatever it holds at call time. Load, LoadFromOutside, Undo and Redo are the only
 * ways it changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using NormeRex.Data.Persistence;

using NormeRex.Data.Xml;

using NormeRex.Desktop.RackLayoutEditor.Control.ControlEventArgs;
using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;
using NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo;
using NormeRex.Desktop.RackLayoutEditor.Control.ViewModels;

namespace NormeRex.Desktop.RackLayoutEditor.Control
{
	internal class RackLayoutDataHub
	{
		private readonly GroupSequenceDataGridViewModel _groupSequenceDataGridViewModel;
		private readonly UndoRedoViewModel _undoRedoViewModel;
		private readonly SuppressUserLayoutViewModel _suppressUserLayoutViewModel;
		/// <summary>
		/// Starts empty and is changed only through the private setter, by Load, LoadFromOutside,
		/// Undo and Redo.
		/// </summary>
		public string XmlSource { get; private set; } = string.Empty;

		public RackLayoutDataHub()
		{
			_undoRedoViewModel = new UndoRedoViewModel();
			_groupSequenceDataGridViewModel = new GroupSequenceDataGridViewModel();

			// This subscription lets the hub forward each property change of the grid view model
			// as GroupSequenceListPropertyChanged, with the hub as sender.
			_groupSequenceDataGridViewModel.PropertyChanged += OnGroupSequenceDataGridViewModelPropertyChanged;

			_suppressUserLayoutViewModel = new SuppressUserLayoutViewModel();

		}

		/// <summary>
		/// Same as Load except that it raises XmlSourceChangedFromOutside, so handlers can tell
		/// this kind of load apart from Load.
		/// </summary>
		public void LoadFromOutside(string xmlSource)
		{
			XmlSource = xmlSource;
			XmlSourceChangedFromOutside?.Invoke(this, EventArgs.Empty);
		} 

		public void Load(string xmlSource)
		{
			XmlSource = xmlSource;
			XmlSourceChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler EditValueSet;
		public event EventHandler<PropertyChangedActionEventArgs> GroupSequenceListPropertyChanged;
		public event EventHandler<SamplesWorkedEventArgs> GroupSequenceClear;
		public event EventHandler<SamplesWorkedEventArgs> GroupSequenceItemsDelete;
		public event EventHandler<SamplesWorkedEventArgs> GroupSequenceItemAded;
		public event EventHandler<NewSectionEventArgs> GroupSequenceItemSectionChanged;
		public event EventHandler GroupSequenceFilled;

		public event EventHandler XmlSourceChangedFromOutside;
		public event EventHandler XmlSourceChanged;
		public event EventHandler<PreviewToggleEventArgs> PreviewOnOffChanged; 

		public void TogglePreview()
		{
			// A null result or missing LayoutDimensions yields 0 through the null-conditional
			// chain, e.g. a layout without dimensions raises PreviewToggleEventArgs(0).
			var userlayout = NormeRexObjectSerializer.DeserializeString<UserLayoutType>(XmlSource);
			var weight = userlayout?.LayoutDimensions?.Width ?? 0;

			PreviewOnOffChanged?.Invoke(this, new PreviewToggleEventArgs( weight));
		}

		public MainGridCollection GetGroupSequenceCollection()
		{
			return _groupSequenceDataGridViewModel.GroupSequenceSamples;
		}

		public void SetEditValue(SampleViewModel editValue)
		{
			_groupSequenceDataGridViewModel.EditValue = editValue;
		   EditValueSet?.Invoke(this, EventArgs.Empty);
		}

		private void OnGroupSequenceDataGridViewModelPropertyChanged(object sender, PropertyChangedActionEventArgs propertyChangedActionEventArgs)
		{
			GroupSequenceListPropertyChanged?.Invoke(this, propertyChangedActionEventArgs);
		   
		}


		public void ClearGroupSequenceCollection()
		{
			// Clear returns the removed samples keyed by int, and they travel in the event args so
			// listeners get the old values.
			Dictionary<int, SampleViewModel> sampleOldValue= _groupSequenceDataGridViewModel.Clear();
			GroupSequenceClear?.Invoke(this, new SamplesWorkedEventArgs( sampleOldValue));
		}

		public void DeleteItemSequenceCollection(IList samplesList)
		{
			Dictionary<int, SampleViewModel> sampleOldValue = _groupSequenceDataGridViewModel.Delete(samplesList);
			GroupSequenceItemsDelete?.Invoke(this, new SamplesWorkedEventArgs(sampleOldValue));
		
		}

		/// <summary>
		/// Parses the current XmlSource on every call and hands it, with all arguments, to the grid
		/// view model; its returned old values go out in GroupSequenceItemAded.
		/// </summary>
		public void AddSamples(AddSampleType addSampleType, int typeId, int numberOfGroups, int numberOfReplicates, IList samplesList, int selectedIndex)
		{
			var userlayoutTypes = NormeRexObjectSerializer.DeserializeString<UserLayoutType>(XmlSource);

			var sampleOldValue = _groupSequenceDataGridViewModel.AddSamples(userlayoutTypes, addSampleType, typeId, numberOfGroups, numberOfReplicates, samplesList, selectedIndex);
			GroupSequenceItemAded?.Invoke(this, new SamplesWorkedEventArgs( sampleOldValue));
		}

		public void MakeSamplesSertainSectionType(IList selectedItems, bool makeFixed)
		{
			// The grid view model returns the previous indexes of the changed items, which are
			// sent with the makeFixed flag in NewSectionEventArgs.
			List<int> listPreviousIndexes = _groupSequenceDataGridViewModel.MakeSamplesSertainSectionType(selectedItems, makeFixed);
			
			GroupSequenceItemSectionChanged?.Invoke(this,new NewSectionEventArgs( makeFixed, listPreviousIndexes));
		}

		public void FillGroupSequence()
		{
			var userlayoutTypes = NormeRexObjectSerializer.DeserializeString<UserLayoutType>(XmlSource);

			_groupSequenceDataGridViewModel.BuildDatagrid(userlayoutTypes);
			GroupSequenceFilled?.Invoke(this, EventArgs.Empty);
		}


		public event EventHandler<UndoRedoEventArgs> RedoClick;
		public event EventHandler<UndoRedoEventArgs> UndoClick;

		public event EventHandler<UndoRedoEventArgs> DoActionClick;
		public event EventHandler<UndoRedoEventArgs> ActionsReseted; 

		public void Redo()
		{
			// The undo/redo view model receives the current XML and returns the XML to use; it
			// replaces XmlSource directly without raising XmlSourceChanged.
			XmlSource = _undoRedoViewModel.Redo(XmlSource);

			// The flags are read after the step, so the args carry the new CanRedo and CanUndo
			// values, in that constructor order.
			RedoClick?.Invoke(this, new UndoRedoEventArgs(_undoRedoViewModel.CanRedo, _undoRedoViewModel.CanUndo));
		}

		public void Undo()
		{
			XmlSource = _undoRedoViewModel.Undo(XmlSource);

			UndoClick?.Invoke(this, new UndoRedoEventArgs(_undoRedoViewModel.CanRedo, _undoRedoViewModel.CanUndo));
		}

		public void DoAction(IEditorAction action)
		{
			// Unlike Undo and Redo, recording an action leaves XmlSource unchanged.
			_undoRedoViewModel.DoAction( action);
			DoActionClick?.Invoke(this,new UndoRedoEventArgs(_undoRedoViewModel.CanRedo,_undoRedoViewModel.CanUndo));
		}

		public void ResetActions()
		{
			_undoRedoViewModel.Reset();
			ActionsReseted?.Invoke(this, new UndoRedoEventArgs(_undoRedoViewModel.CanRedo, _undoRedoViewModel.CanUndo));
		}
			   
		public bool GetSuppress()
		{
			return _suppressUserLayoutViewModel.Suppress;
		}

		/// <summary>
		/// The flag is only stored; no event is raised, so callers read it back through
		/// GetSuppress.
		/// </summary>
		public void MakeSuppress()
		{
			_suppressUserLayoutViewModel.Suppress = true;
		}

		public void MakeUnSuppress()
		{
			_suppressUserLayoutViewModel.Suppress = false;
		}
	}
}
