/*
 * Support types for the assembly: a fixed release date, an attribute whose string argument is not
 * stored, and the in-memory validation log. Validators and the main window's view model share that
 * log.
 */
using System;

namespace CertificateValidation
{
    internal static class BuildInfo
    {
        public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
    }
}

namespace CertificateValidation
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) {}
    }
}

namespace CertificateValidation
{
    class ValidationLog
    {
        /// <summary>
        /// Messages keep the order in which they were added, and Clear empties the log between
        /// validation runs.
        /// </summary>
        readonly System.Collections.ObjectModel.ObservableCollection<string> _messages = new System.Collections.ObjectModel.ObservableCollection<string>();
        public System.Collections.Generic.IEnumerable<string> Messages => _messages;
        public void Add(string message) => _messages.Add(message);
        /// <summary>
        /// Appends the given messages in order after any already in the log.
        /// </summary>
        public void Add(System.Collections.Generic.IEnumerable<string> messages) => NormeRex.Common.CollectionExtensions.AddRange<string>(_messages, messages);
        public void Clear() => _messages.Clear();
    }
}
