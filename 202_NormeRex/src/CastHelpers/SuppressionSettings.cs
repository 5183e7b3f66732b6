namespace CastHelpers
{
    /// <summary>
    /// Plain flag holder. Suppression is off until set, and setting it raises no notification.
    /// </summary>
    class SuppressionSettings
    {
        bool _suppress;

        public SuppressionSettings()
        {
            Suppress = false;
        }

        public bool Suppress
        {
            get => _suppress;
            set => _suppress = value;
        }
    }
}
