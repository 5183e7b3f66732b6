/*
 * Turns a rich-text message's nodes into WPF inlines: plain nodes become HTML-decoded runs, and
 * link nodes become hyperlinks. Links carrying a URI open it through the shell when its scheme is
 * http, https or mailto. Links without one take the caller's actions in order of appearance. Build
 * runs the conversion through the current thread's dispatcher and returns the finished array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Documents;
using System.Windows.Threading;

namespace NormeRex.Desktop.RichText
{
    public static class RichTextBuilder
    {
        public static Inline[] Build(RichTextMessage message, LinkAction[] actions = null)
        {
            if (actions == null)
            {
                actions = new LinkAction[0];
            }

            if (message == null)
            {
                return Array.Empty<Inline>();
            }

            var nodes = message.GetNodes();
            // ToArray inside the delegate forces the lazy sequence to run there, so every inline
            // is created within the Invoke call.
            return Dispatcher.CurrentDispatcher.Invoke(() => BuildInlines(nodes, actions).ToArray());
        }

        private static IEnumerable<Inline> BuildInlines(IEnumerable<INode> nodes, IReadOnlyList<LinkAction> actions)
        {
            // This counter is shared by reference across nodes so the n-th URI-less link gets
            // actions[n]; with two such links and one action, the second link gets a no-op.
            var currentAction = 0;
            foreach (var node in nodes)
            {
                yield return BuildNode(node, actions, ref currentAction);
            }
        }

        private static Inline BuildNode(INode node, IReadOnlyList<LinkAction> actions, ref int currentAction)
        {
            if (node is ILinkNode linkNode)
            {
                return string.IsNullOrEmpty(linkNode.URI)
                    ? BuildLinkInline(linkNode, NextAction(ref currentAction), linkNode.Content)
                    : BuildLinkInline(linkNode, OpenLink, linkNode.URI);
            }

            return BuildTextInline(node);

            LinkAction NextAction(ref int current)
            {
                var action = actions.ElementAtOrDefault(current) ?? (_ => { });
                current += 1;
                return action;
            }
        }

        private static Inline BuildLinkInline(ILinkNode linkNode, LinkAction action, string parameter)
        {
            return new Hyperlink
            {
                Inlines = { linkNode.Content },
                Command = new LinkCommand(action),
                CommandParameter = parameter
            };
        }

        private static void OpenLink(string uri)
        {
            // Relative or malformed strings are ignored silently.
            if (!Uri.TryCreate(uri, UriKind.Absolute, out var address))
            {
                return;
            }

            if (address.Scheme != Uri.UriSchemeHttp
                && address.Scheme != Uri.UriSchemeHttps
                && address.Scheme != Uri.UriSchemeMailto)
            {
                return;
            }

            Process.Start(new ProcessStartInfo(address.AbsoluteUri));
        }

        private static Inline BuildTextInline(INode node)
        {
            // Content is HTML-decoded, so an entity such as &amp; shows as &.
            return new Run(WebUtility.HtmlDecode(node.Content));
        }
    }
}
