/*
 * Names four operations and turns each into an English verb form for building messages: active
 * ("save"), passive ("saved") and continuous ("saving"). The three extension methods switch
 * separately over the same members, so a new enum value needs a case in each, or its verbs come
 * back empty.
 */
namespace NormeRex.PlugIns.Signatures
{
    public enum AuthoredOperation
    {
        Save,
        Export,
        Print,
        Calculate
    }

    public static class AuthoredOperationFormatting
    {
        public static string ToActiveVerb(this AuthoredOperation operation)
        {
            switch (operation)
            {
                case AuthoredOperation.Save: return "save";
                case AuthoredOperation.Export: return "export";
                case AuthoredOperation.Print: return "print";
                case AuthoredOperation.Calculate: return "calculate";
                // Values outside the named members, such as an integer cast, yield an empty
                // string rather than throwing, so messages degrade instead of failing.
                default: return "";
            }
        }

        /// <summary>
        /// Gives the past participle, e.g. Export yields "exported", for phrasing that an operation
        /// has already happened.
        /// </summary>
        public static string ToPassiveVerb(this AuthoredOperation operation)
        {
            switch (operation)
            {
                case AuthoredOperation.Save: return "saved";
                case AuthoredOperation.Export: return "exported";
                case AuthoredOperation.Print: return "printed";
                case AuthoredOperation.Calculate: return "calculated";
                default: return "";
            }
        }

        /// <summary>
        /// Gives the present participle, e.g. Print yields "printing"; unnamed values also fall
        /// back to an empty string here.
        /// </summary>
        public static string ToIngVerb(this AuthoredOperation operation)
        {
            switch (operation)
            {
                case AuthoredOperation.Save: return "saving";
                case AuthoredOperation.Export: return "exporting";
                case AuthoredOperation.Print: return "printing";
                case AuthoredOperation.Calculate: return "calculating";
                default: return "";
            }
        }
    }
}
