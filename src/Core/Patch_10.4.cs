/*
 * Pairs an item of any type with a fixed description context, a fixed sample-types string and a
 * text that can later be changed only by substring replacement. DescriptionBase holds the three
 * shared values and ItemDescription adds the typed item on top of them. Every field is set in the
 * constructors, and only Text can change afterwards, through ReplaceText.
 */
namespace Core
{
    internal class ItemDescription<TItem> : DescriptionBase
    {
        private readonly TItem _item;

        public ItemDescription(TItem item, NormeRex.PlugIns.TransformDescriptionHelper.DescriptionContext context, string sampleTypes, string text)
            : base(context, sampleTypes, text)
        {
            _item = item;
        }

        public TItem Item
        {
            get { return _item; }
        }
    }

    internal abstract class DescriptionBase
    {
        private readonly NormeRex.PlugIns.TransformDescriptionHelper.DescriptionContext _context;
        private readonly string _sampleTypes;
        private string _text;

        protected DescriptionBase(NormeRex.PlugIns.TransformDescriptionHelper.DescriptionContext context, string sampleTypes, string text)
        {
            _context = context;
            _sampleTypes = sampleTypes;
            Text = text;
        }

        public NormeRex.PlugIns.TransformDescriptionHelper.DescriptionContext Context
        {
            get { return _context; }
        }

        public string SampleTypes
        {
            get { return _sampleTypes; }
        }

        public string Text
        {
            get { return _text; }
            private set { _text = value; }
        }

        /// <summary>
        /// Replaces every ordinal, case-sensitive occurrence, so "a-b-a" with "a" to "c" becomes
        /// "c-b-c"; an empty oldValue makes string.Replace throw.
        /// </summary>
        public void ReplaceText(string oldValue, string newValue)
        {
            Text = Text.Replace(oldValue, newValue);
        }
    }
}
