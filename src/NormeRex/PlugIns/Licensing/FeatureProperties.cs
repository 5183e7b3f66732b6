/*
 * Holds a feature's display name and its hidden and restriction flags, set once at construction
 * and read-only afterwards; both flags default to false.
 */
namespace NormeRex.PlugIns.Licensing
{
    class FeatureProperties : IFeatureProperties
    {
        public FeatureProperties(string name, bool isHidden = false, bool isRestriction = false)
        {
            Name = name; 
            IsHidden = isHidden;
            IsRestriction = isRestriction;
        }

        public string Name { get; }
        public bool IsHidden { get; }
        public bool IsRestriction { get; }
    }
}
