/*
 * Evaluates an XPath expression function. The argument text is parsed against a signature with one
 * required query string and one optional document name. The document is then picked from the
 * function context, and the query is evaluated as a string. With no name, the context's Xml
 * document is used; with a name, the document is looked up in the Xmls dictionary. Missing
 * documents, empty results and any other evaluation error all surface as a CalculationException
 * labelled "XPath".
 */
namespace App.Expressions
{
	using System;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.XPath;

	using NormeRex.Data;
	using NormeRex.PlugIns.Expressions;

	internal class XPathFunction
	{
		#region Constructors and Destructor
		public XPathFunction(IFunctionContext context)
		{
			this.context = context;
		}
		#endregion // Constructors and Destructor

		#region Instance properties
		private IFunctionContext Context
		{
			get { return context; }
		}
		#endregion // Instance properties

		#region Public methods
		public string Evaluate(string arguments)
		{
			string[] parsedArguments = ParseArguments(arguments);
			// Index 0 is the required query; the parser is relied on to have produced it.
			string query = parsedArguments[0];
			string documentName = parsedArguments.Length > 1 ? parsedArguments[1] : null;
			XDocument document = GetDocument(documentName);

			try
			{
				return EvaluateQuery(query, document);
			}
			catch (CalculationException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Any other failure, such as a malformed query, is reported with the query text
				// followed by the underlying message.
				throw new NormeRex.PlugIns.Expressions.CalculationException("XPath", FormatFailureMessage(query) + " " + ex.Message);
			}
		}
		#endregion // Public methods

		#region Private
		private string[] ParseArguments(string arguments)
		{
			ParameterType[] requiredParameters = new ParameterType[] { ParameterType.String };
			ParameterType[] optionalParameters = new ParameterType[] { ParameterType.String };
			ComplexFunctionSignature signature = new ComplexFunctionSignature("XPath", requiredParameters, optionalParameters);

			// OfType keeps only StringArgument results, and their order gives query first, then
			// document name.
			return Context.Parser.Parse(arguments, signature)
				.OfType<StringArgument>()
				.Select(argument => argument.Value)
				.ToArray();
		}

		private XDocument GetDocument(string documentName)
		{
			// A null or empty name both select the default document.
			if (string.IsNullOrEmpty(documentName))
			{
				if (Context.Xml == null)
					throw new NormeRex.PlugIns.Expressions.CalculationException("XPath", "The Xml context is not specified.");

				return Context.Xml;
			}

			if (Context.Xmls == null)
				throw new NormeRex.PlugIns.Expressions.CalculationException("XPath", "The Xmls context is not specified.");

			if (!Context.Xmls.ContainsKey(documentName))
				throw new NormeRex.PlugIns.Expressions.CalculationException("XPath", "The Xmls context does not contain a document with name \"" + documentName + "\".");

			return Context.Xmls[documentName];
		}

		private string EvaluateQuery(string query, XDocument document)
		{
			// Wrapping in string() makes XPathEvaluate yield a string; for example, //tns:Value
			// becomes string(//tns:Value), the text of the first matching node.
			string expression = "string(" + query + ")";
			string namespaceName = document.Root.Name.NamespaceName;

			string value;
			if (string.IsNullOrEmpty(namespaceName))
			{
				value = document.XPathEvaluate(expression) as string;
			}
			else
			{
				// The root's namespace is bound to the prefix tns. In XPath 1.0, unprefixed names
				// match only elements with no namespace, so queries against such documents must
				// use tns:.
				XmlNamespaceManager namespaceManager = new XmlNamespaceManager(new NameTable());
				namespaceManager.AddNamespace("tns", namespaceName);
				value = document.XPathEvaluate(expression, namespaceManager) as string;
			}

			// An empty string counts as failure, so a query that matches nothing, or matches a
			// node with empty text, throws.
			if (string.IsNullOrEmpty(value))
				throw new NormeRex.PlugIns.Expressions.CalculationException("XPath", FormatFailureMessage(query));

			// The XPath text is treated as invariant-culture and translated to the current
			// culture's form before being returned.
			value = ExpressionHelper.TranslateFromInvariantToCurrent(value);
			return value;
		}

		private static string FormatFailureMessage(string query)
		{
			return "Failed to evaluate XPath query \"" + query + "\".";
		}
		#endregion // Private

		#region Instance fields
		private readonly IFunctionContext context;
		#endregion // Instance fields
	}
}
