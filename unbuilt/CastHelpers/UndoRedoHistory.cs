using System.Collections.Generic;

namespace CastHelpers
{
    /// <summary>
    /// Linear history. Slot 0 always holds null as a base marker, and _i points at the last applied
    /// entry, so CanUndo needs _i above 0.
    /// </summary>
    sealed class UndoRedoHistory
    {
        int _i = 0;
        readonly List<IStringMapper> _l = new List<IStringMapper> { null };
        public bool CanRedo => _i+1 < _l.Count;
        public bool CanUndo => _i > 0;

        public void Record(IStringMapper newItem)
        {
            // Drops every entry after the current position before appending. For example, with
            // entries [null,a,b,c] and _i = 1, recording d gives [null,a,d].
            for (var i = _l.Count - 1; i > _i; --i)
                _l.RemoveAt(i);
            // any remaining items after undos are also now invalid because they are stale against new item so remove them
            _l.Add(newItem);
            _i = _l.Count - 1;
        }
        public string Redo(string serialIze)
        {
            // Advances first, then unmaps the entry it lands on. Callers must check CanRedo first,
            // or the index runs past the list.
            return _l[++_i].Unmap(serialIze);
        }
        public string Undo(string serialize)
        {
            // Maps the current entry, then steps back. Callers must check CanUndo first, or this
            // reaches the null base entry.
            return _l[_i--].Map(serialize);
        }
        public void Reset() 
        {
            _l.Clear();
            _l.Add(null);
            _i = 0;
        }
    }
}
