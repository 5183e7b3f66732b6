namespace NormeRex.PlugIns
{
  using System;
  using System.Linq;

  public static class ReflectionExtensions
  {
    public static bool ImplementsInterface<TInterface>(this Type type)
    {
      return type.ImplementsInterface(typeof(TInterface));
    }

    /// <summary>
    /// Closed interfaces are matched by IsAssignableFrom; an open generic definition such as
    /// typeof(IList&lt;&gt;) never matches that way, so implemented interfaces are compared by
    /// their generic definition.
    /// </summary>
    public static bool ImplementsInterface(this Type type, Type interfaceType)
    {
      if(interfaceType.IsAssignableFrom(type))
        return true;
      else
        return type.GetInterfaces()
          .Any(implemented => implemented.IsGenericType &&
                              implemented.GetGenericTypeDefinition() ==
                              interfaceType);
    }
  }
}
