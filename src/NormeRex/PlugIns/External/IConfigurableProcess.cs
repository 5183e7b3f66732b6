/*
 * Contract for a process that checks compatibility and asynchronously applies a configuration,
 * each reporting its outcome as a Response.
 */
using System.Threading.Tasks;

namespace NormeRex.PlugIns.External
{
    public interface IConfigurableProcess
    {
        Response ValidateCompatibility();

        Task<Response> Configure(IProcessConfiguration configuration, bool shouldOpenApplication);
    }
}
