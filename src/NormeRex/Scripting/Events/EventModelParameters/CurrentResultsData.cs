/*
 * Immutable pair of a version number and an XML string, both fixed by the constructor and only
 * readable afterwards.
 */
namespace NormeRex.Scripting.Events.EventModelParameters
{
    public class CurrentResultsData
    {
        private readonly int _version;
        private readonly string _xml;

        /// <summary>
        /// Arguments are stored as given; a null XML string is accepted.
        /// </summary>
        public CurrentResultsData(int version, string xml)
        {
            _xml = xml;
            _version = version;
        }

        public int Version
        {
            get
            {
                return _version;
            }
        }

        public string Xml
        {
            get
            {
                return _xml;
            }
        }
    }
}
