namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents the sections the <see cref="IScriptIn">in</see>.
    /// </summary>
    public interface ISections
    {
        /// <summary>
        /// Sets the sample ids. This method bulk sets the sample ids in the layout of the result where container index is the array index.
        /// </summary>
        /// <param name="data">The ids.</param>
        void SetSampleIds(string[] data);

        /// <summary>
        /// Sets the sampleId used to render in reports. This method sets the sample id in the layout of the result.
        /// </summary>
        /// <param name="index">The container index.</param>
        /// <param name="value">The id for the container at the specified index.</param>
        void SetSampleId(int index, string value);

        /// <summary>
        /// Gets the sample ids in container index order.
        /// </summary>
        /// <returns>The array in the specified order.</returns>
        string[] GetSampleIds();

        /// <summary>
        /// Gets the assay entry.
        /// </summary>
        /// <param name="id">The id of the property.</param>
        /// <returns>The value of the entry.</returns>
        double GetParamEntry(string id);

        /// <summary>
        /// Gets a value indicating whether the assay has a specific entry.
        /// </summary>
        /// <param name="id">The id of the entry.</param>
        /// <returns>true if the entry exists.</returns>
        bool HasParamEntry(string id);

        /// <summary>
        /// Sets an assay entry to a new value
        /// </summary>
        /// <param name="id">The id of the entry.</param>
        /// <param name="value">the value the entry should be set to.</param>
        void SetParamEntry(string id, string value);
    }
}
