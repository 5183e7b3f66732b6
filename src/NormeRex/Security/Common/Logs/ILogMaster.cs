using log4net;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Security.Common.Logs
{
}
