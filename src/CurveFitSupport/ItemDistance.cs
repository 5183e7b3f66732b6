namespace CurveFitSupport
{
    /// <summary>
    /// An element with its distance from a target.
    /// </summary>
    internal class ItemDistance<TElement, TDistance>
    {
        public ItemDistance(TElement element, TDistance distance)
        {
            this.Element = element;
            this.Distance = distance;
        }

        public TElement Element { get; }

        public TDistance Distance { get; }
    }
}
