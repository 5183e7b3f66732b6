using NormeRex.Security.Common.Configure.WindowsEventMsgFilters;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common.Logs
{
}
