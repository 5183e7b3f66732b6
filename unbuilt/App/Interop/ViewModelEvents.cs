using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace App.Interop
{
	/// <summary>
	/// Class to store new current container index
	/// </summary>
	internal class ContainerEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to store container index
        /// </summary>
        private readonly int containerIndex;

        /// <summary>
        /// Constructor to initialize container index
        /// </summary>
        /// <param name="container">Index of the container</param>
        public ContainerEventArgs(int container)
		{
            this.containerIndex = container;
		}

        /// <summary>
        /// Property to get the container index
        /// </summary>
        public int Container
		{
            // The index refers to the editor's container list, not a position inside a container.
            get { return this.containerIndex; }
		}
	}

	/// <summary>
	/// Class to store a boolean flag
	/// </summary>
	internal class FlagEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to store the flag value
        /// </summary>
        private readonly bool value;

        /// <summary>
        /// Constructor to initialize the flag value
        /// </summary>
        /// <param name="value">Flag value</param>
        public FlagEventArgs(bool value)
		{
            this.value = value;
		}

        /// <summary>
        /// Property to get the flag value
        /// </summary>
        public bool Value
		{
            // What the flag means is decided by the event that carries it.
            get { return this.value; }
		}
	}

	/// <summary>
	/// Class to store the container collection shown in the user interface
	/// </summary>
	internal class ContainerUiEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to store the container collection
        /// </summary>
        private readonly ObservableCollection<ContainerListItem> containerUiCollection;

        /// <summary>
        /// Constructor to initialize the container collection
        /// </summary>
        /// <param name="containerUiCollection">Collection of containers</param>
        public ContainerUiEventArgs(ObservableCollection<ContainerListItem> containerUiCollection)
		{
            // The collection is passed by reference, so changes to it after the event show up for
            // every handler.
            this.containerUiCollection = containerUiCollection;
		}

        /// <summary>
        /// Property to get the container collection
        /// </summary>
        public ObservableCollection<ContainerListItem> ContainerUiCollection
		{
            get { return this.containerUiCollection; }
		}
	}

	/// <summary>
	/// Class to store new group index of sample type
	/// </summary>
	internal class GroupEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to store group index
        /// </summary>
        private readonly int groupIndex;

        /// <summary>
        /// Constructor to initialize group index
        /// </summary>
        /// <param name="group">New group index</param>
        public GroupEventArgs(int group)
		{
            // The group number of a sample type, as used by SampleInfo in the layout.
            this.groupIndex = group;
		}

        /// <summary>
        /// Property to get user selected group index
        /// </summary>
        public int Group
		{
            get { return this.groupIndex; }
		}
	}

	/// <summary>
	/// Class to store type id information
	/// </summary>
	internal class TypeIdEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to store the type id
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Constructor to initialize type id field
        /// </summary>
        /// <param name="name">Type id</param>
        public TypeIdEventArgs(string name)
		{
            // The type id is carried as a string here although SampleInfo uses numeric type ids.
            this.name = name;
		}

        /// <summary>
        /// Property to get type Id
        /// </summary>
        public string TypeId
		{
            get { return this.name; }
		}
	}

	/// <summary>
	/// Class to store error strings
	/// </summary>
	internal class ValidationErrorsEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to store error strings
        /// </summary>
        private readonly List<string> errors;

        /// <summary>
        /// Constructor to initialize error strings collection
        /// </summary>
        /// <param name="errors">Error string collection</param>
        public ValidationErrorsEventArgs(List<string> errors)
		{
            // The list is shared with the raiser and not copied.
            this.errors = errors;
		}

        /// <summary>
        /// Property to get error strings
        /// </summary>
        public List<string> Errors
		{
            get { return this.errors; }
		}
	}

	/// <summary>
	/// Class to store modified (new) layout information 
	/// </summary>
	internal class LayoutEventArgs : EventArgs
	{
        /// <summary>
        /// Private field used to track new layout
        /// </summary>
        private readonly Layout newLayout;

        /// <summary>
        /// Constructor to initialize layout field
        /// </summary>
        /// <param name="layout">User modified layout</param>
        public LayoutEventArgs(Layout layout)
		{
            // Handlers get the same Layout instance, so changing it changes the layout being
            // edited.
            this.newLayout = layout;
		}

        /// <summary>
        /// Property to get user defined layout information
        /// </summary>
        public Layout Layout
		{
            get { return this.newLayout; }
		}
	}

	/// <summary>
	/// Class to store information describing about user actions 
	/// samples on the layout
	/// </summary>
	internal class SamplesChangedEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to store container index
        /// </summary>
        private readonly int containerIndex;

        /// <summary>
        /// Private field to store currently sampled regions inside a container
        /// </summary>
        private readonly Dictionary<int, SampleInfo> currentSamples;

        /// <summary>
        /// Private field to store old sampled regions inside a container
        /// </summary>
        private readonly Dictionary<int, SampleInfo> oldSamples;

        /// <summary>
        /// Constructor to initialize container index, current and old sampled regions
        /// </summary>
        /// <param name="container">Index of the container</param>
        /// <param name="currentSamples">Collection of samples regions after user operation</param>
        /// <param name="oldSamples">Collection of samples regions before user operation</param>
        public SamplesChangedEventArgs(int container, Dictionary<int, SampleInfo> currentSamples, Dictionary<int, SampleInfo> oldSamples)
		{
            // The dictionaries are keyed by position index within that container.
            this.containerIndex = container;
            // The new and old dictionaries together describe one user action, so it can be
            // replayed or reversed.
            this.currentSamples = currentSamples;
            this.oldSamples = oldSamples;
		}

        /// <summary>
        /// Property to get container index
        /// </summary>
        public int Container
        {
            get { return this.containerIndex; }
        }

        /// <summary>
        /// Property to get new sample regions
        /// </summary>
        public Dictionary<int, SampleInfo> NewSamples
        {
            get { return this.currentSamples; }
        }

        /// <summary>
        /// Property to get old(previous) sample regions
        /// </summary>
        public Dictionary<int, SampleInfo> OldSamples
        {
            get { return this.oldSamples; }
        }
	}

	/// <summary>
	/// Class to store information about changed combination of source curve 
	/// to user selected container
	/// </summary>
	internal class CurveChangedEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to hold container index
        /// </summary>
        private readonly int containerIndex;

        /// <summary>
        /// Private field to hold curve index
        /// </summary>
        private readonly int curveIndex;

        /// <summary>
        /// Constructor to initialize container and new curve indexes
        /// </summary>
        /// <param name="container">User selected container</param>
        /// <param name="newCurveIndex">Selected curve index from curve collection</param>
        public CurveChangedEventArgs(int container, int newCurveIndex)
		{
            // A curve index of -1 means no curve, which SetContainerCurve ignores.
            this.containerIndex = container;
            this.curveIndex = newCurveIndex;
		}

        /// <summary>
        /// Property to get container index
        /// </summary>
        public int Container
		{
            get { return this.containerIndex; }
		}

        /// <summary>
        /// Property to get new curve index from curve collection
        /// </summary>
        public int NewCurveIndex
        {
            get { return this.curveIndex; }
        }
	}

	/// <summary>
	/// Class to store sample type ordering information 
	/// after user drag and drop operation
	/// </summary>
	internal class IndexChangedEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to track old index of sample type
        /// </summary>
        private readonly int oldIndex;

        /// <summary>
        /// Private field to track new index of the sample type
        /// </summary>
        private readonly int newIndex;

        /// <summary>
        /// Constructor to initialize old and new index of the sample types
        /// </summary>
        /// <param name="oldIndex">Index of sample type before drag and drop operation</param>
        /// <param name="newIndex">Index of sample type after drag and drop operation</param>
        public IndexChangedEventArgs(int oldIndex, int newIndex)
		{
            // Both indexes are positions in the sample type list, before and after the drag.
            this.oldIndex = oldIndex;
            this.newIndex = newIndex;
		}

        /// <summary>
        /// Property to get old index of the sample type
        /// </summary>
        public int OldIndex
        {
            get { return this.oldIndex; }
        }

        /// <summary>
        /// Property to get new index of the sample type
        /// </summary>
        public int NewIndex
        {
            get { return this.newIndex; }
        }
	}

	/// <summary>
	/// Class to store maximum number of users can add to the selected container
	/// </summary>
	internal class MaxSampleCountEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to track maximum sample count of the container
        /// </summary>
        private readonly int samplesCount;

        /// <summary>
        /// Constructor to initialize sample count of the container
        /// </summary>
        /// <param name="sampleCount">Maximun sample count of the container</param>
        public MaxSampleCountEventArgs(int sampleCount)
		{
            // The limit applies to the container the user has selected.
            this.samplesCount = sampleCount;
		}

        /// <summary>
        /// Property to get maximum sample count of the container
        /// </summary>
        public int MaxSampleCount
        {
            get { return this.samplesCount; }
        }
	}

	/// <summary>
	/// This class provides a simple structure for recording what was changed
	/// and whether the action can be undone or redone.
	/// </summary>
	internal class UndoRedoEventArgs : ContainerEventArgs
	{
        /// <summary>
        /// Used to track can redo and can undo actions
        /// </summary>
        private readonly bool canRedo, canUndo;

        /// <summary>
        /// Private field to used to track action type
        /// </summary>
        private readonly Type actionType;

        /// <summary>
        /// Constructor to initialize parameters
        /// </summary>
        /// <param name="isRedoable">Determine if the action can be redone</param>
        /// <param name="isUndoable">Determine if the action can be undone</param>
        /// <param name="container">Index of container of the user action</param>
        /// <param name="actionType">Type of the user action</param>
        public UndoRedoEventArgs(bool isRedoable, bool isUndoable, int container, Type actionType)
            : base(container)
		{
            // The flags are snapshots taken when the event is raised; they are not updated if the
            // history changes later.
            this.canRedo = isRedoable;
            this.canUndo = isUndoable;
            // The action type lets handlers tell which kind of change was undone or redone.
            this.actionType = actionType;
		}

        /// <summary>
        /// Property to get type of the user defined action
        /// </summary>
        public Type ActionType
        {
            get { return this.actionType; }
        }

        /// <summary>
        /// Property to get if Redo feature is enabled
        /// </summary>
        public bool IsRedoEnable
        {
            get { return this.canRedo; }
        }

        /// <summary>
        /// Property to get if Undo feature is enabled
        /// </summary>
        public bool IsUndoEnable
        {
            get { return this.canUndo; }
        }
	}

	/// <summary>
	/// Event args to track generated sample type collection
	/// </summary>
	internal class SampleTypesEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to track sample type collection
        /// </summary>
        private readonly ObservableCollection<SampleTypeViewModel> sampleTypeCollection;

        /// <summary>
        /// Constructor to initialize sample type collection
        /// </summary>
        /// <param name="sampleTypeCollection">Generated sample type collection</param>
        public SampleTypesEventArgs(ObservableCollection<SampleTypeViewModel> sampleTypeCollection)
		{
            // Handlers receive the live collection, not a copy.
            this.sampleTypeCollection = sampleTypeCollection;
		}

        /// <summary>
        /// Property to get sample type collection
        /// </summary>
        public ObservableCollection<SampleTypeViewModel> SampleTypeCollection
        {
            get { return this.sampleTypeCollection; }
        }
	}

	/// <summary>
	/// Event args for sample type added event
	/// </summary>
	internal class SampleTypeEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to track newly added sample type information
        /// </summary>
        private readonly SampleType newSampleType;

        /// <summary>
        /// Constructor to initialize new sample type
        /// </summary>
        /// <param name="newSampleType">New sample type information</param>
        public SampleTypeEventArgs(SampleType newSampleType)
		{
            // Carries the sample type that was just added.
            this.newSampleType = newSampleType;
		}

        /// <summary>
        /// Property to get sample type information
        /// </summary>
        public SampleType SampleType
        {
            get { return this.newSampleType; }
        }
	}

	/// <summary>
	/// Class to store LayoutEditorPopulation information
	/// </summary>
	internal class LayoutEditorPopulationEventArgs : EventArgs
	{
        /// <summary>
        /// Private field to track LayoutEditorPopulation
        /// </summary>
        private readonly LayoutEditorPopulation layoutEditorPopulation;

        /// <summary>
        /// Constructor to initialize LayoutEditorPopulation
        /// </summary>
        /// <param name="layoutEditorPopulation">LayoutEditorPopulation information</param>
        public LayoutEditorPopulationEventArgs(LayoutEditorPopulation layoutEditorPopulation)
		{
            // Carries the whole population: plate size, sample types and rules.
            this.layoutEditorPopulation = layoutEditorPopulation;
		}

        /// <summary>
        /// Property to get LayoutEditorPopulation
        /// </summary>
        public LayoutEditorPopulation LayoutEditorPopulation
        {
            get { return this.layoutEditorPopulation; }
        }
	}
}
