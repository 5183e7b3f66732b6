/*
 * Holds a static template path, read each time the container resolves and builds a sandbox.
 */
namespace AppMetadata
{
	internal sealed class SandboxSettings
	{
		internal static string SandboxTemplatePath;
	}
}
