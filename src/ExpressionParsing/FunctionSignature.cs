/*
 * Binds one name from the formula language to a static method found by reflection. The shorter
 * constructors chain into the four-argument one, filling in System.Math as the type and, as the
 * method name, the expression name with its first letter upper-cased. The method is looked up at
 * construction, so a signature that matches no method throws when it is created, not when a
 * formula is parsed.
 */
using System;
using System.Linq;
using System.Reflection;

namespace ExpressionParsing
{
    internal class FunctionSignature
    {
        private readonly string _expressionName;
        private readonly string _className;
        private readonly int _numArguments;
        private readonly MethodInfo _methodInfo;


        public FunctionSignature(string argExpressionName, int argNumArguments)
            : this(argExpressionName, argNumArguments, GetMethodName(argExpressionName))
        {
        }

        public FunctionSignature(string argExpressionName, int argNumArguments, string argMethodName)
            : this(argExpressionName, argNumArguments, typeof(Math), argMethodName)
        {
        }

        public FunctionSignature(string argExpressionName, int argNumArguments, Type methodType)
            : this(argExpressionName, argNumArguments, methodType, GetMethodName(argExpressionName))
        {

        }

        public FunctionSignature(string argExpressionName, int argNumArguments, Type methodType, string argMethodName)
        {
            _expressionName = argExpressionName;
            _numArguments = argNumArguments;
            _methodInfo = GetMethodInfo(argNumArguments, methodType, argMethodName);
            // ExpressionParser2 builds its table in a static field initializer, so one entry
            // without a matching method makes that class fail to initialize.
            if(MethodInfo == null)
            {
                throw new ArgumentException(string.Format("Cannot find method: with name {0} with {1} arguments in type {2}", argMethodName, argNumArguments, methodType));
            }
        }

        public string ExpressionName { get { return _expressionName; } }
        public string ClassName { get { return _className; } }
        public int NumArguments { get { return _numArguments; } }
        public MethodInfo MethodInfo { get { return _methodInfo; } }

        private static string GetMethodName(string expressionName)
        {
            if(String.IsNullOrEmpty(expressionName))
            {
                throw new ArgumentException();
            }

            // For example, "sqrt" becomes "Sqrt" and "log10" becomes "Log10". Only the first
            // character changes, using the current culture's upper-casing.
            return expressionName.First().ToString().ToUpper()  + String.Join("", expressionName.Skip(1));
        }

        private MethodInfo GetMethodInfo(int argNumArguments, Type methodType, string methodName)
        {
            int numArgs = GetNumberArguments(argNumArguments);
            // The first public method with the matching name and parameter count is chosen,
            // preferring one whose parameters are all double (or double[] for list functions).
            var candidates =
                methodType.GetMethods()
                          .Where(
                              m =>
                              m.Name == methodName && m.GetParameters().Count() == numArgs)
                          .ToList();
            // If a type has, for example, an int overload and a double overload of the same arity,
            // the double one wins. The first candidate in reflection order is used only when no
            // candidate takes all-double or double[] parameters.
            return candidates.FirstOrDefault(
                       m => m.GetParameters().All(
                           p => p.ParameterType == typeof(double) || p.ParameterType == typeof(double[])))
                   ?? candidates.FirstOrDefault();
        }

        /// <summary>
        /// An arity of -1 marks a list function, whose method takes a single double[] parameter, so
        /// the lookup searches for methods with exactly one parameter.
        /// </summary>
        private int GetNumberArguments(int argNumArguments)
        {
            return argNumArguments == -1 ? 1 : argNumArguments;
        }
    }
}
