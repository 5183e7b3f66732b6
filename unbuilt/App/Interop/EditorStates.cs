/*
 * Records single edits to a layout's container list so that they can be applied and reversed. Each
 * class implements IContainer: AttachLayout writes the state captured after the edit, and
 * DetachLayout writes back the state captured before it. The edits cover a container's curve
 * settings, moving a container to another index, removing a container while rewriting the curve
 * settings of others, inserting or removing a container, and replacing sample positions inside one
 * container. The objects hold only indices and saved values, not the layout, so each call assumes
 * the list shape left by the previous call on the same Layout.
 */
using System.Collections.Generic;
using static NormeRex.Data.Layout.LayoutDetails;

namespace App.Interop
{
    /// <summary>
    /// Holds a container's curve type and curve container from before and after a change, addressed
    /// by the container's index.
    /// </summary>
    internal class CurveTypeChange : IContainer
    {
        readonly int _conteinerIndex;
        readonly int _oldCurveType;
        readonly int _oldCurveContainer;
        readonly int _newCurveType;
        readonly int _newCurveContainer;

        public CurveTypeChange(
        int conteinerIndex, int oldCurveType, int oldCurveContainer, int newCurveType,int newCurveContainer)
        {
           _conteinerIndex = conteinerIndex;
           _oldCurveType = oldCurveType;
            _newCurveType =newCurveType;
            _oldCurveContainer = oldCurveContainer;
            _newCurveContainer = newCurveContainer;
        }

        public int ConteinerIndex
        {
            get { return _conteinerIndex; }
        }

        public int OldCurveType
        {
            get { return _oldCurveType; }
        }

        public int NewCurveType
        {
            get { return _newCurveType; }
        }

        public int OldCurveContainer
        {
            get { return _oldCurveContainer; }
        }

        public int NewCurveContainer
        {
            get { return _newCurveContainer; }
        }

        #region Implementation of IContainer

        public void AttachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            UndoOrRedo( current, true );
        }

        public void DetachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            UndoOrRedo( current, false );
        }

        /// <summary>
        /// A true flag, passed by AttachLayout, writes the new pair, and false, from DetachLayout,
        /// writes the old pair. ConteinerIndex must still reach the same container, so later moves,
        /// insertions or removals have to be reversed before this one runs.
        /// </summary>
        private void UndoOrRedo( NormeRex.Data.Layout.LayoutDetails.Layout current, bool isUndoOperation)
        {
           var ContainerObj = current.Containers[ConteinerIndex];
            ContainerObj.UseCurveType = (isUndoOperation ? NewCurveType : OldCurveType);
            ContainerObj.UseCurveContainer = isUndoOperation ? NewCurveContainer : OldCurveContainer;
        }
        #endregion
    }

    /// <summary>
    /// Moves one container to another index rather than exchanging two, so containers between the
    /// two indices shift by one.
    /// </summary>
    internal class ContainerSwap : IContainer
    {
        readonly int _conteinerIndex;
        readonly int _newContainerIndex;
        public ContainerSwap(
            int conteinerIndex, int newContainerIndex)
        {
            _conteinerIndex = conteinerIndex;
            _newContainerIndex = newContainerIndex;
        }

        public int ConteinerIndex
        {
            get { return _conteinerIndex; }
        }

        public int NewContainerIndex
        {
            get { return _newContainerIndex; }
        }

        #region Implementation of IContainer

        public void AttachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            UndoOrRedo( current, true );
        }

        public void DetachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            UndoOrRedo( current, false );
        }

        /// <summary>
        /// The insert index is read after the removal has shortened the list. Example with [A,B,C],
        /// ConteinerIndex 0 and NewContainerIndex 2: attach takes A, leaving [B,C], then inserts it
        /// at 2, giving [B,C,A]. Detach takes A from index 2, leaving [B,C], then inserts it at 0,
        /// giving [A,B,C] again.
        /// </summary>
        private void UndoOrRedo( NormeRex.Data.Layout.LayoutDetails.Layout current, bool isUndoOperation )
        {
            var ContainerObj = isUndoOperation ? current.Containers[ConteinerIndex] : current.Containers[NewContainerIndex];
            current.Containers.RemoveAt( isUndoOperation?ConteinerIndex:NewContainerIndex );
            current.Containers.Insert( isUndoOperation ? NewContainerIndex : ConteinerIndex, ContainerObj );
        }
        #endregion
    }

    /// <summary>
    /// Removes a container and keeps the removed object so that DetachLayout can put the same
    /// instance back at its old index. It also rewrites the curve settings of other containers that
    /// the removal affects.
    /// </summary>
    internal class ContainerRemoval : IContainer
    {
        readonly Container _savedTrashContainer;
        /// <summary>
        /// Keys are container indices in the list as it stands after the removal, because both
        /// methods use them while the removed container is out of the list.
        /// </summary>
        Dictionary<int, CurveSettingDiff> containerWhichRefferedToTrashContainer;
        readonly int _conteinerIndex;
       public ContainerRemoval(Dictionary<int, CurveSettingDiff>  ContainerHavingTrashContainerRefference,int conteinerIndex,Container cont)
        {
            containerWhichRefferedToTrashContainer = ContainerHavingTrashContainerRefference;
            _conteinerIndex = conteinerIndex;
            _savedTrashContainer = cont;
        }

        public int ConteinerIndex
        {
            get { return _conteinerIndex; }
        }

        #region Implementation of IContainer

        /// <summary>
        /// The removal has to come first so that the dictionary keys line up with the shortened
        /// list. Entries whose diff is unchanged are skipped.
        /// </summary>
        public void AttachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            current.Containers.RemoveAt( ConteinerIndex );

            foreach ( var container in containerWhichRefferedToTrashContainer )
            {
                if ( !container.Value.IsEqual )
                {
                    current.Containers[container.Key].UseCurveContainer = container.Value.NewUseCurveContainer;
                    current.Containers[container.Key].UseCurveType = container.Value.NewUseCurveType;
                }
            }
        }

        /// <summary>
        /// Old settings are restored while the list is still short, and only then is the container
        /// reinserted. Reversing these two steps would shift every key at or above ConteinerIndex
        /// by one.
        /// </summary>
        public void DetachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            foreach ( var container in containerWhichRefferedToTrashContainer )
            {
                if ( !container.Value.IsEqual )
                {
                    current.Containers[container.Key].UseCurveContainer = container.Value.OldUseCurveContainer;
                    current.Containers[container.Key].UseCurveType = container.Value.OldUseCurveType;
                }
            }
            current.Containers.Insert( ConteinerIndex, _savedTrashContainer );
        }
        #endregion

        /// <summary>
        /// The before and after curve settings of one container. Null stands for an absent value.
        /// </summary>
        public struct CurveSettingDiff
        {
            readonly int? _oldUseCurveType;
            readonly int? _newUseCurveType;
            readonly int? _oldUseCurveContainer;
            readonly int? _newUseCurveContainer;
            readonly bool _isEqual;

            public CurveSettingDiff(int? newUseCurveType, int? newUseCurveContainer, int? oldUseCurveType, int? oldUseCurveContainer)
            {
                _newUseCurveType = newUseCurveType;
                _newUseCurveContainer = newUseCurveContainer;
                _oldUseCurveType = oldUseCurveType;
                _oldUseCurveContainer = oldUseCurveContainer;
                // Computed once here. Nullable equality treats two nulls as equal and a null
                // against a number as unequal, so old (null, 3) and new (null, 3) give true, and
                // both methods then leave that container untouched.
                _isEqual = _newUseCurveType == _oldUseCurveType && _newUseCurveContainer == _oldUseCurveContainer;
            }

            public int? OldUseCurveType
            {
                get { return _oldUseCurveType; }
            }

            public int? NewUseCurveType
            {
                get { return _newUseCurveType; }
            }
            public int? OldUseCurveContainer
            {
                get { return _oldUseCurveContainer; }
            }

            public int? NewUseCurveContainer
            {
                get { return _newUseCurveContainer; }
            }


            public bool IsEqual
            {
                get { return _isEqual; }
            }
        }
    }

    /// <summary>
    /// One record serves both adding and removing a container. IsAdd says which of the two was
    /// done, and the stored Container is the instance put back whenever an insert is needed.
    /// </summary>
    internal class ContainerInsertion : IContainer
    {
        readonly bool _isAdd;
     
        readonly int _conteinerIndex;
        readonly Container _addOrremove;
        public ContainerInsertion(
            Container scont, int conteinerIndex, bool add)
        {
            _conteinerIndex = conteinerIndex;
            _addOrremove = scont;
            _isAdd = add;
        }

        public bool IsAdd
        {
            get { return _isAdd; }
        }

        public int ConteinerIndex
        {
            get { return _conteinerIndex; }
        }

        public Container Container
        {
            get { return _addOrremove; }
        }

        #region Implementation of IContainer

        public void AttachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            UndoOrRedo( current, true );
        }

        public void DetachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            UndoOrRedo( current, false );
        }

        private void UndoOrRedo( NormeRex.Data.Layout.LayoutDetails.Layout current, bool isUndoOperation )
        {
            // XOR picks the list operation. Attach with IsAdd true gives true^true = false, so the
            // container is inserted. Attach with IsAdd false removes it. Detach does the opposite
            // in each case, so it always reverses Attach.
            if ( isUndoOperation ^ IsAdd )
            {
                current.Containers.RemoveAt( ConteinerIndex );
                return;
            }
      
            current.Containers.Insert( ConteinerIndex, Container );
        }
        #endregion
    }

    
  /// <summary>
  /// Replaces entries of one container's Positions with saved sample info, keyed by position index.
  /// </summary>
  internal class SamplePositionChange: IContainer
    {
      readonly int _conteinerIndex;
      readonly Dictionary<int, SamplePositionPair> _samplesDictionaryWithOldNewStates;

        public SamplePositionChange(int conteinerIndex, Dictionary<int, SamplePositionPair> dictionary)
        {
            _conteinerIndex = conteinerIndex;
            _samplesDictionaryWithOldNewStates=dictionary;
        }

        public int ConteinerIndex
        {
            get { return _conteinerIndex; }
        }

      #region Implementation of IContainer

        public void AttachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
      {
          UndoOrRedo( current, true );
      }

        public void DetachLayout( NormeRex.Data.Layout.LayoutDetails.Layout current )
        {
            UndoOrRedo( current, false );
        }

        /// <summary>
        /// Attach writes each pair's NewSampleInfo and Detach writes OldSampleInfo. Only the keys
        /// in the dictionary are written, so the number of positions is never changed here.
        /// </summary>
        private void UndoOrRedo( NormeRex.Data.Layout.LayoutDetails.Layout current, bool isUndoOperation )
        {
            foreach (var keipair in _samplesDictionaryWithOldNewStates)
            {
                current.Containers[ConteinerIndex].Positions[keipair.Key]
                    = isUndoOperation? keipair.Value.NewSampleInfo :keipair.Value.OldSampleInfo;
            }
        }
        #endregion

        /// <summary>
        /// Sample info for one position from before and after the change.
        /// </summary>
        public class SamplePositionPair
        {
            readonly SampleInfo oldSampleInfo;
            readonly SampleInfo newSampleInfo;
            public SamplePositionPair(SampleInfo oldSampleInfo, SampleInfo newSampleInfo)
            {
                this.oldSampleInfo = oldSampleInfo;
                this.newSampleInfo = newSampleInfo;
            }
            public SampleInfo OldSampleInfo
            {
                get { return oldSampleInfo; }
            }
            public SampleInfo NewSampleInfo
            {
                get { return newSampleInfo; }
            }
        }
    }
}
