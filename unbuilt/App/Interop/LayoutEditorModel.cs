using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;

namespace App.Interop
{
	/// <summary>
	/// Model class used to track the layout being edited
	/// </summary>
	internal class LayoutEditorModel
	{
		#region Private fields

		/// <summary>
		/// Private field to track the layout editor population
		/// </summary>
		private LayoutEditorPopulation layoutEditorPopulation;

		/// <summary>
		/// Private field to track current container index
		/// </summary>
		private int currentContainer;

		/// <summary>
		/// Private field to track user defined new layout
		/// </summary>
		private Layout userLayout;

		/// <summary>
		/// Private field to track assay layout information
		/// </summary>
		private assayLayouts assayLayouts;
		#endregion

		#region Public properties

		/// <summary>
		/// Property to get and set current container index
		/// </summary>
		public int CurrentContainer
		{
			// Falls back to container 0 when the stored index is past the end, so the index stays
			// usable after containers are removed; an empty container list still yields 0, which
			// callers must not index.
			get { return this.currentContainer < this.UserLayout.Containers.Count ? this.currentContainer : 0; }
			set { this.currentContainer = value; }
		}

		/// <summary>
		/// Property to get and set user defined new layout
		/// </summary>
		public Layout UserLayout
		{
			get { return this.userLayout; }
			private set { this.userLayout = value; }
		}

		/// <summary>
		/// Property to get and set assay layout information
		/// </summary>
		public assayLayouts AssayLayouts
		{
			get { return this.assayLayouts; }
			private set { this.assayLayouts = value; }
		}

        /// <summary>
        /// Used to keep track of the starting container for an erase operation
        /// </summary>
        public Container EraseStartContainer
	    {
	        get; set;
	    }

	    #endregion

		#region Public Methods

        /// <summary>
        /// Method to set layout editor populate
        /// </summary>
        /// <param name="layoutEditorPopulation">Class with information about the experiment plates and type ids</param>
        public void SetLayoutEditorPopulation(LayoutEditorPopulation layoutEditorPopulation)
        {
            this.layoutEditorPopulation = layoutEditorPopulation;
        }

        /// <summary>
        /// Method to set layout details
        /// </summary>
        /// <param name="newLayout">New Layout defined by the user</param>
        public void SetUserLayout(Layout newLayout)
        {
            this.UserLayout = newLayout;
            // Resetting the index keeps it from pointing into the previous layout's containers.
            this.CurrentContainer = 0;
        }

        /// <summary>
        /// Method to update a selected sample region
        /// </summary>
        /// <param name="selectedIndex">Index of the selected sample region</param>
        /// <param name="sampleType">Selected sample region type</param>
        /// <param name="sampleGroup">Selected sample region group</param>
        public void AssignSampleToPosition(int selectedIndex, SampleTypeViewModel sampleType, int sampleGroup)
        {
            // Writes into the current container only; selectedIndex must be a valid position index
            // of that container.
            var samples = this.UserLayout.Containers[this.CurrentContainer].Positions;
            // Replaces the whole entry rather than editing it, so each position holds a fresh
            // SampleInfo.
            samples[selectedIndex] = new SampleInfo(sampleType.Id, sampleGroup);
        }

        /// <summary>
        /// Property to get if the layout editor population spans multiple plates
        /// </summary>
        public bool IsMultiPlate
        {
            // Throws if SetLayoutEditorPopulation has not been called first.
            get { return this.layoutEditorPopulation.IsMultiple; }
        }

        /// <summary>
        /// Method to update the group number for given type in layout
        /// </summary>
        /// <param name="groupToRemove">Group number to be removed</param>        
        /// <param name="typeToRemove">The type of group to be removed</param>
        public void ClearTypeGroup(int groupToRemove, int typeToRemove)
        {
            // Only the current container is touched; the same type and group in other containers
            // stay as they are.
            var selectedContainer = UserLayout.Containers[this.CurrentContainer];
            for (int ii = 0; ii < selectedContainer.Positions.Count; ii++)
            {
                if (selectedContainer.Positions[ii].TypeId == typeToRemove)
                {
                    if (selectedContainer.Positions[ii].Group == groupToRemove)
                    {
                        // Positions of the removed group are cleared to the unused type.
                        selectedContainer.Positions[ii] = new SampleInfo(LayoutDetails.UnusedType);
                    }
                    else if (selectedContainer.Positions[ii].Group > groupToRemove)
                    {
                        // Higher groups of the same type move down by one to close the gap, e.g.
                        // removing group 2 turns groups 3 and 4 into 2 and 3. Groups below the
                        // removed one and other types are left alone.
                        selectedContainer.Positions[ii] = new SampleInfo(selectedContainer.Positions[ii].TypeId, selectedContainer.Positions[ii].Group - 1);
                    }
                }
            }
        }

	    /// <summary>
	    /// Rebuilds the assay layout description from the population; width and height are cast to
	    /// byte, so values above 255 wrap.
	    /// </summary>
	    public void BuildAssayLayouts(LayoutEditorPopulation layoutEditorPopulation)
	    {
            this.AssayLayouts = new assayLayouts
            {
                Width = (byte) layoutEditorPopulation.Width,
                Height = (byte) layoutEditorPopulation.Height,
                SampleTypes = layoutEditorPopulation.SampleTypes,
                Rules = UserLayoutHelpers.ToLayoutRules(layoutEditorPopulation.Rules)
            };
	    }

        /// <summary>
        /// Method to set curve type and plate combination for given container
        /// </summary>
        /// <param name="containerIndex">Index of the container for which source curve information to be set</param>
        /// <param name="curveIndex">Index of source curve collection to get curve combination</param>
        public void SetContainerCurve(int containerIndex, int curveIndex)
        {
            // A curve index of -1 means no curve is selected and leaves the container unchanged.
            if (curveIndex != -1)
            {
                var curve = ContainerListItem.CurvesCollection[curveIndex];
                this.UserLayout.Containers[containerIndex].UseCurveType = curve.GetSampleTypeId;
                // An averaged curve is stored with container 0 instead of its plate number.
                this.UserLayout.Containers[containerIndex].UseCurveContainer = curve.GetIsAverage ? 0 : curve.GetPlateNumber;
            }
        }

        /// <summary>
        /// Method to delete the current container
        /// </summary>
        /// <param name="containerIndex">Index of container to be deleted</param>
        public void RemoveContainer(int containerIndex)
        {
            // The current container index is not adjusted here; the CurrentContainer getter falls
            // back to 0 if it ends up past the end.
            this.UserLayout.Containers.RemoveAt(containerIndex);
        }

		#endregion
	}
}
