/*
 * Pairs a version with the action to run for it, as a read-only value holder.
 */
using System;

namespace ImportWizard
{
    internal class UpdateNotice
    {
        public UpdateNotice(Version version, Action notifyAction)
        {
            Version = version;
            NotifyAction = notifyAction;
        }

        public Version Version { get; }

        public Action NotifyAction { get; }
    }
}
