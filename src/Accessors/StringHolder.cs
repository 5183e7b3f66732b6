namespace Accessors
{
    /// <summary>
    /// Shared slot for the placeholder that the validation configuration replaces in a bindings attribute; while it is
    /// unset (null) the whole attribute value is replaced, as BindingsUpdateHelper.UpdatePropertyAttribute does without a
    /// key.
    /// </summary>
    internal sealed class StringHolder
    {
        internal static string StringSlot;
    }
}
