using System.Linq;

namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    internal static partial class NotificationMessageTextFormatter
    {
        /// <summary>
        /// Puts the indefinite article before the item type: "an evaluation", "a condition", "a property".
        /// </summary>
        private static string AddArticleForWord(string item)
        {
            return ("aeiou".Contains(char.ToLowerInvariant(item.First())) ? "an " : "a ") + item;
        }
    }
}
