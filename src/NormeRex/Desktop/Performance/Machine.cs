using System;
using System.Xml.Serialization;

namespace NormeRex.Desktop.Performance
{
    /// <summary>
    /// The machine section of the performance report: OS, .NET Framework, first processor, memory
    /// modules and the space of the system drive.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class Machine
    {
        public string OS { get; set; }

        public string NETFramework { get; set; }

        public CPU CPU { get; set; }

        public Memory Memory { get; set; }

        public SystemDriveSpace SystemDriveSpace { get; set; }
    }
}
