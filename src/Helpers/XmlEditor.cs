/*
 * Static helpers cover array length, array creation, casts, string concatenation and type handles,
 * and three static fields hold a shared object, an XML schema resolver and a schema set, which
 * stay null until other code assigns them.
 */
namespace Helpers {
    using global::System;
    
    
    internal sealed class ArrayLengths {
        
        /// <summary>
        /// Length is never negative, so widening to nuint keeps the value unchanged; a null array
        /// throws.
        /// </summary>
        internal static nuint GetLength(string[] array) {
            return ((nuint)(array.Length));
        }
    }
    
    internal sealed class CharArrayFactory {
        
        internal static char[] CreateCharArray(int length) {
            // A negative length throws OverflowException; elements start as '\0'.
            return new char[length];
        }
    }
    
    internal sealed class FrameworkElementCasts {
        
        internal static global::System.Windows.FrameworkElement ToFrameworkElement(object value) {
            // A null value passes through as null; any other non-FrameworkElement throws
            // InvalidCastException.
            return ((global::System.Windows.FrameworkElement)(value));
        }
    }
    
    internal sealed class BoolCasts {
        
        internal static bool ToBool(object value) {
            // Unboxing needs a boxed bool; null or another type throws.
            return ((bool)(value));
        }
    }
    
    internal sealed class StringJoiner {
        
        internal static string Join(string a, string b, string c) {
            // C# concatenation treats null operands as empty strings, so Join(null, "a", "b")
            // yields "ab".
            return (a + b + c);
        }
    }
    
    internal sealed class StringTypeHandle {
        
        internal static global::System.RuntimeTypeHandle GetStringTypeHandle() {
            return typeof(string).TypeHandle;
        }
    }
    
    internal sealed class BoolTypeHandle {
        
        internal static global::System.RuntimeTypeHandle GetBoolTypeHandle() {
            return typeof(bool).TypeHandle;
        }
    }
    
    internal sealed class StringArrayFactory {
        
        internal static string[] CreateStringArray(int length) {
            return new string[length];
        }
    }
    
    internal sealed class StringPairJoiner {
        
        internal static string Join(string a, string b) {
            return (a + b);
        }
    }
    
    internal sealed class SharedObjectStore {
        
        internal static object Instance;
    }
    
    internal sealed class XmlSchemaResolverStore {
        
        internal static ActiproSoftware.Text.Languages.Xml.Implementation.XmlSchemaResolver Resolver;
    }
    
    internal sealed class XmlSchemaSetStore {
        
        internal static global::System.Xml.Schema.XmlSchemaSet SchemaSet;
    }
}
