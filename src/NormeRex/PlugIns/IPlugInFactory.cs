/*
 * Declares contracts for getting a plug-in object of a given class as type T, from an assembly
 * given by file path, by name or as a loaded Assembly. It also declares contracts for creating
 * disposable proxies over MarshalByRefObject types.
 */
namespace NormeRex.PlugIns
{
  using System;
  using System.Reflection;

  public interface IPlugInFactory
  {
    T LoadAndCreatePlugIn<T>(string assemblyFilePath, string className, params object[] args) where T : class;
    T CreatePlugIn<T>(string assemblyName, string className, params object[] args) where T : class;

    T CreatePlugIn<T>(Assembly assembly, string className, params object[] args) where T : class;
  }

  #region IProxyFactory and IProxy interfaces

  public interface IProxyFactory
  {
    IProxy<TProxy> Create<TProxy>(string name = null, params object[] cctorArgs) where TProxy : MarshalByRefObject;

    IProxy<TProxy> CreateEmpty<TProxy>(string name = null, params object[] cctorArgs) where TProxy : MarshalByRefObject;
  }

  /// <summary>
  /// Because TProxy is declared out, the interface is covariant, so a proxy of a derived type can
  /// be used where a proxy of its base type is expected.
  /// </summary>
  public interface IProxy<out TProxy> : IDisposable where TProxy : MarshalByRefObject
  {
    TProxy Instance { get; }
  }

  #endregion
}
