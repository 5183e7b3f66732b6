/*
 * Sample ids, whole or by index, and parameter entries set as strings but read as doubles.
 */
namespace NormeRex.Data.Roslyn {
    public interface ISections {
        void SetSampleIds(string[] data);
        void SetSampleId(int index, string value);
        string[] GetSampleIds();
        double GetParamEntry(string id);
        bool HasParamEntry(string id);
        void SetParamEntry(string id, string value);
    }
}
