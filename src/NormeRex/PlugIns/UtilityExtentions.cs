using System;
using System.Linq;

namespace NormeRex.PlugIns
{
    public static class UtilityExtentions
    {
        /// <summary>
        /// Also true when interfaceType is an open generic definition that the type implements in a
        /// closed form, e.g. IList&lt;&gt; for List&lt;int&gt;.
        /// </summary>
        public static bool DoesTypeSupportInterface(this Type type, Type interfaceType)
        {
            if (interfaceType.IsAssignableFrom(type)) return true;
            return type.GetInterfaces()
                .Any(
                    c =>
                        c.IsGenericType &&
                        c.GetGenericTypeDefinition() == interfaceType); // In case you are invoking the methode with a two generic type as interface.
        }
    }
}
