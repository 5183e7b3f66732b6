/*
 * Holds a fixed count for a single imported object together with a flag, set to false at
 * construction, that can later mark the object as generated.
 */
namespace NormeRex.Desktop.Analysis.Models.Sections
{
    public class ImportOneObject
    {
        /// <summary>
        /// Set once in the constructor, so only IsGenerated can change after construction.
        /// </summary>
        private readonly int _count;
        private bool _isGenerated;

        public ImportOneObject(int count)
        {
            this._count = count;
            this.IsGenerated = false;
        }

        public int Count
        {
            get
            {
                return this._count;
            }
        }

        public bool IsGenerated
        {
            get
            {
                return this._isGenerated;
            }

            set
            {
                this._isGenerated = value;
            }
        }
    }
}
