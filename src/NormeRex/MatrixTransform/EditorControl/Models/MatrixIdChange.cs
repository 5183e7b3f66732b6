/*
 * Holds an immutable pair of old and new matrix id strings, set once through the constructor.
 */
namespace NormeRex.MatrixTransform.EditorControl.Models
{
    internal class MatrixIdChange
    {
        public MatrixIdChange(string oldId, string newId)
        {
            OldId = oldId;
            NewId = newId;
        }
        public string OldId { get; }
        public string NewId { get; }
    }
}
