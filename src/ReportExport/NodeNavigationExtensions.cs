using Aspose.Words;

namespace ReportExport
{
    /// <summary>
    /// Helper methods used in conjunction with xml when writing to the Aspose document.
    /// </summary>
    static class NodeNavigationExtensions
    {
        #region public methods

        /// <summary>
        /// Gets the next node after a given node, it that returns null then it will evaluate the parent node until it would search beyond the 
        /// passed in parent node.
        /// </summary>
        /// <param name="currentNode">The node where the search starts.</param>
        /// <param name="parentNode">The root node we are trying to evaluate children for.</param>
        /// <returns>The next <see cref="Node"/> or null.</returns>
        public static Node FindNextNode(this Node currentNode, Document parentNode)
        {
            // Walks in document order, returning the next leaf after currentNode and descending
            // into any composite sibling.
            var nextNode = currentNode.NextSibling;

            // did we find a sibling?
            if (nextNode != null)
            {
                // are we at the last node
                if (nextNode.IsComposite == false)
                    return nextNode;

                // pass the composite sibling node to continue searching
                var result = FindFirstLeaf((CompositeNode)nextNode);

                // we found something, let's return it. Otherwise continue the search by calling self in the next if
                if (result != null)
                    return result;

                // this handles searching a composite node that has no children
                return FindNextNode(nextNode, parentNode);
            }

            // are we already evaluating the root node?
            if (currentNode.ParentNode == parentNode)
                return null;

            // no sibling and not root, keep being recursive
            return FindNextNode(currentNode.ParentNode, parentNode);


        }

        /// <summary>
        /// Gets the first child node of the given CompositeNode, If it is composite node keep evaluating until we find a simple node to return.
        /// </summary>
        /// <param name="compositeNode">The <see cref="CompositeNode"/> we are trying to evaluate.</param>
        /// <returns>A <see cref="Node"/> or null.</returns>
        public static Node FindFirstLeaf(this CompositeNode compositeNode)
        {
            // Depth-first: returns the leftmost leaf, skipping empty composite children; returns
            // null if there are no leaves anywhere below.
            var child = compositeNode.FirstChild;

            while (child != null)
            {
                if (child.IsComposite == false)
                    return child;

                var result = FindFirstLeaf((CompositeNode)child);

                if (result != null)
                    return result;

                child = child.NextSibling;
            }

            // couldn't find a simple node so we are returning null.
            return null;
        }

        #endregion public methods
    }
}
