/*
 * Undoable action that switches IsFixed on chosen samples of a layout held as XML text. Each call
 * deserializes the XML, flattens it into the sample list, sets IsFixed at the stored indexes, then
 * regroups and reserializes it, so neighbouring runs may merge or split. Redo sets IsFixed to the
 * opposite of makeDynamic and Undo sets it to makeDynamic. The indexes address positions in the
 * flattened sample list.
 */
using System.Collections.Generic;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;

namespace NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo
{
    internal class ChangeSectionTypeEditorAction : IEditorAction
    {
        private readonly List<int> _groupSequenceIndexes;
        private readonly bool _makeDynamic;

        public ChangeSectionTypeEditorAction(bool makeDynamic, List<int> groupSequenceIndexes)
        {
            _makeDynamic = makeDynamic;
            _groupSequenceIndexes = groupSequenceIndexes;
        }

        public string Undo(string xmlSource)
        {
            return MakeSamplesSection(xmlSource, false);
        }

        public string Redo(string xmlSource)
        {
            return MakeSamplesSection(xmlSource, true);
        }

        private string MakeSamplesSection(string xmlSource, bool isForward)
        {
            var userLayout = NormeRexObjectSerializer.DeserializeString<UserLayoutType>(xmlSource);
            var samplesList = UserLayoutTypeExtension.MakeSampleListFromUserLayoutType(userLayout);
            // An index outside the flattened list throws ArgumentOutOfRangeException before
            // anything is reserialized.
            foreach (var groupSequenceIndex in _groupSequenceIndexes)
                samplesList[groupSequenceIndex].IsFixed = isForward ? !_makeDynamic : _makeDynamic;
            userLayout.MakeUserLayoutTypeFromSampleList(samplesList);
            return NormeRexObjectSerializer.SerializeToString(userLayout);
        }
    }
}
