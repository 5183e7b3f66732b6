/*
 * Base contract for settings objects that report changes through PropertyChanged.
 */
using System.ComponentModel;

namespace NormeRex.PlugIns.Configuration
{
    public interface IPrimitiveSettings
    {
        event PropertyChangedEventHandler PropertyChanged;
    }
}
