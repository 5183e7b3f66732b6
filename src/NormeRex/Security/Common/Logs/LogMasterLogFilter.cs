using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common.Logs
{
}
