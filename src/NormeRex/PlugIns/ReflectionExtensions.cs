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

    /// <summary>
    /// The classes of the assembly that implement the interface. The one library holds the program's plug-ins beside its
    /// screens, whose WPF types a runtime without WPF (Mono) cannot load: a type that cannot be loaded is passed over.
    /// </summary>
    public static Type[] GetTypesImplementing(this System.Reflection.Assembly assembly, Type interfaceType)
    {
      Type[] types;
      try
      {
        types = assembly.GetTypes();
      }
      catch (System.Reflection.ReflectionTypeLoadException e)
      {
        types = e.Types.Where(type => type != null).ToArray();
      }

      return types.Where(type =>
      {
        try
        {
          return type.IsClass && type.ImplementsInterface(interfaceType);
        }
        catch (TypeLoadException)
        {
          return false;
        }
      }).ToArray();
    }
  }
}
