namespace App.Html
{
	using System;

	static class BuildInfo
	{
		public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
	}
}
namespace App.Html
{
	using System;

	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}

namespace App.Html
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using HtmlAgilityPack;
	using NormeRex;

	/// <summary>
	/// Base for parsed nodes. It reads the node's InnerText once in the constructor, so Content
	/// reflects the node as it was when it was wrapped.
	/// </summary>
	internal abstract class NodeBase : INode
	{
		private readonly HtmlNode htmlNode;

		private readonly string content;

		protected NodeBase(HtmlNode node)
		{
			HtmlNode value = node;

			if (node is null)
			{
				throw new ArgumentNullException(nameof(node));
			}

			htmlNode = value;

			// Node reads htmlNode, so the field must be assigned above before this line runs.
			content =
				Node.InnerText;
		}

		protected HtmlNode Node =>
			htmlNode;

		public string Content =>
			content;
	}
}

namespace App.Html
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using HtmlAgilityPack;
	using NormeRex;

	/// <summary>
	/// Parses its input from scratch on every call and keeps no document between calls, so GetText
	/// and GetNodes each parse the string again.
	/// </summary>
	internal class HtmlParserProxy : MarshalByRefObject
	{
		private const string LinkTagName =
			@"a";

		public HtmlParserProxy()
			{
			}

		public string GetText(
			string message)
		{
			var document =
				LoadDocument(message);

			return document.DocumentNode.InnerText;
		}

		public IReadOnlyList<INode>
			GetNodes(
				string message)
		{
			var document =
				LoadDocument(message);

			// Only the document's top-level child nodes are wrapped. ToArray runs the lazy Select
			// once. For example, "hi <a href='x'>y</a>" gives a TextNode with Content "hi " and a
			// LinkNode with Content "y".
			return CreateNodes(document.DocumentNode.ChildNodes).ToArray();
		}

		private HtmlDocument LoadDocument(
			string message)
		{
			// Null input throws here; RichTextMessage avoids this because its constructor replaces
			// null with an empty string.
			if (message is null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			var document =
				new HtmlDocument();

			document.LoadHtml(
				message);

			return document;
		}

		private IEnumerable<INode>
			CreateNodes(
				HtmlNodeCollection nodes)
		{
			return nodes.Select(
				CreateNode);
		}

		private INode CreateNode(
			HtmlNode node)
		{
			INode result;

			// This is exact string equality, so only a node named exactly "a" becomes a LinkNode.
			// Every other node, including text nodes, becomes a TextNode.
			if (StringComparer.AreEqual(
				node.Name, LinkTagName))
			{
				result = new LinkNode(node);
			}
			else
			{
				result = new TextNode(node);
			}

			return result;
		}
	}
}

namespace NormeRex
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using App.Html;

	/// <summary>
	/// A rich text message that can be escaped (and can thus not be used as markup).
	/// </summary>
	/// <remarks>
	/// The message (or parts of) may be escaped to prevent rich text markup.
	/// Escaped messages will not be recognized as markup.
	/// </remarks>
	/// <seealso
	/// cref="https://stackoverflow.com/questions/18749591/encode-html-entities-in-c-sharp-string"/>
	/// <seealso cref="https://www.w3schools.com/html/html_entities.asp"/>
	[Serializable]
	public class RichTextMessage
	{
		public RichTextMessage(string message)
		{
			string value = message;

			// Replacing null with an empty string keeps OriginalString non-null, so the parser
			// calls never receive null.
			if (message is null)
			{
				value = "";
			}

			OriginalString = value;
		}

		/// <summary>
		/// One parser instance is shared by all messages. It holds no per-call state, so calls do
		/// not affect each other.
		/// </summary>
		private static HtmlParserProxy parser =
			new HtmlParserProxy();

		public static RichTextMessage CreateEscaped(string message)
		{
			if (message is null)
			{
				message = "";
			}

			// Encoding turns markup characters into entities, for example "<b>" into "&lt;b&gt;".
			// The parser then sees plain text, and ToString decodes it back to "<b>".
			message = WebUtility.HtmlEncode(message);

			return new RichTextMessage(message);
		}

		public string OriginalString { get; }

		public IReadOnlyList<INode> GetNodes()
		{
			return parser.GetNodes(OriginalString);
		}

		public override string ToString()
		{
			// The decode turns entities left in the parsed text back into characters, so the
			// result is readable text with tags removed.
			return WebUtility.HtmlDecode(
				parser.GetText(OriginalString));
		}

		public static RichTextMessage operator +(
			string message,
			RichTextMessage richMessage)
		{
			// Joins the raw stored strings, so escaped parts stay escaped. The result is rebuilt
			// through the implicit string conversion.
			return RichTextConverter.ToRichText(
				StringConcat.Concatenate(message, richMessage.OriginalString));
		}

		public static RichTextMessage operator +(
			RichTextMessage richMessage,
			string message)
		{
			return RichTextConverter.ToRichText(
				StringConcat.Concatenate(richMessage.OriginalString, message));
		}

		public static RichTextMessage operator +(
			RichTextMessage leftMessage,
			RichTextMessage rightMessage)
		{
			return RichTextConverter.ToRichText(
				StringConcat.Concatenate(leftMessage.OriginalString, rightMessage.OriginalString));
		}

		public static implicit operator RichTextMessage(string textMessage)
		{
			if (textMessage is null)
			{
				// A null string becomes a null message, unlike the constructor, which stores an
				// empty string.
				return default(RichTextMessage);
			}

			return new RichTextMessage(textMessage);
		}

		public static implicit operator string(
			RichTextMessage richTextMessage)
		{
			if (richTextMessage is null)
			{
				return default(string);
			}

			// Returns decoded plain text, not OriginalString, so converting a message back to a
			// string drops its tags.
			return richTextMessage.ToString();
		}
	}
}

namespace App.Html
{
	using HtmlAgilityPack;
	using NormeRex;

	internal class TextNode : NodeBase, ITextNode
	{
		public TextNode(HtmlNode node)
			: base(node)
		{
		}
	}
}

namespace App.Html
{
	sealed class StringConcat
	{
		internal static string Concatenate(
			string left,
			string right) =>
			left +
			right;
	}
}

namespace App.Html
{
	sealed class StringComparer
	{
		internal static bool AreEqual(
			string left,
			string right) =>
			left ==
			right;
	}
}

namespace App.Html
{
	sealed class RichTextConverter
	{
		/// <summary>
		/// This cast calls RichTextMessage's implicit conversion, so null text gives a null
		/// message.
		/// </summary>
		internal static NormeRex.RichTextMessage ToRichText(
			string text) =>
			(NormeRex.RichTextMessage)
			text;
	}
}

namespace App.Html
{
	using HtmlAgilityPack;
	using NormeRex;

	internal class LinkNode : NodeBase, ILinkNode
	{
		private const string HrefAttributeName =
			@"href";

		public LinkNode(HtmlNode node)
			: base(node)
		{
		}

		public string URI
		{
			get
			{
				var attribute =
					Node.Attributes[HrefAttributeName];

				// An anchor without an href attribute gives a null URI, not an empty string.
				if (attribute is null)
				{
					return default(string);
				}

				return
					attribute.Value;
			}
		}
	}
}

namespace NormeRex
{
	public interface ILinkNode : INode
	{
		string URI { get; }
	}
}

namespace NormeRex
{
	public interface INode
	{
		/// <summary>
		/// Holds the node's text without tags, as read when the node was parsed.
		/// </summary>
		string Content { get; }
	}
}

namespace NormeRex
{
	public delegate void LinkAction(string text);
}
