namespace NormeRex.Tests
{
    using System;

    /// <summary>
    /// Mono keeps the machine registry in MONO_REGISTRY_PATH, read once a domain first uses the registry: a job on the
    /// registry runs in a domain of its own, made with the test's registry folder. The domain stays loaded: under Mono,
    /// once a domain that made a Unity container is unloaded, the next container made crashes the runtime.
    /// </summary>
    internal static class RegistryDomain
    {
        public static TResult Run<TJob, TResult>(string registry, Func<TJob, TResult> run) where TJob : MarshalByRefObject
        {
            var previous = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            try
            {
                var domain = AppDomain.CreateDomain(typeof(TJob).Name, null, AppDomain.CurrentDomain.SetupInformation);
                return run((TJob)domain.CreateInstanceAndUnwrap(typeof(TJob).Assembly.FullName, typeof(TJob).FullName));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", previous);
            }
        }
    }
}
