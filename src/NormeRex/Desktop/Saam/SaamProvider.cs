/*
 * Routes notification requests (display, remove by id, remove by group) to the host control that
 * is currently bound, and queues them while none is. Binding a host stacks the previous one and
 * replays the queue in arrival order. Unbinding restores the most recently displaced host. Since
 * the host field only ever changes to a non-null value, requests are queued only before the first
 * BindHost call.
 */
using SaamNotifications;
using NormeRex.PlugIns.Saam;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Desktop.Saam
{
    /// <summary>
    /// Saam provider
    /// </summary>
    public class SaamProvider : ISaamProvider
    {
        /// <summary>
        /// Target of every request. It is null until the first BindHost, and it never becomes null
        /// again, because UnBindHost only replaces it with a host popped from the stack.
        /// </summary>
        private ISaamHostControl host;
        /// <summary>
        /// Hosts displaced by later bindings, most recent on top, so unbinding returns to the host
        /// bound just before. The same host can appear more than once: binding A, then B, then A
        /// leaves A and B stacked.
        /// </summary>
        private readonly Stack<ISaamHostControl> previousHosts = new Stack<ISaamHostControl>();
        /// <summary>
        /// Requests made while no host is bound, replayed first-in first-out so that a remove
        /// queued after its add still runs after it.
        /// </summary>
        private readonly Queue<QueuedNotificationAction> pendingActions = new Queue<QueuedNotificationAction>();

        /// <inheritdoc />
        public void BindHost(ISaamHostControl saamHostControl)
        {
            if (saamHostControl == null)
            {
                throw new ArgumentNullException(nameof(saamHostControl));
            }

            // Rebinding the current host does nothing, so the host is not pushed onto its own
            // history and the queue is not replayed against it.
            if (saamHostControl == this.host)
            {
                return;
            }

            if (this.host != null)
            {
                this.previousHosts.Push(this.host);
            }

            this.host = saamHostControl;
            // This is the only point where queued requests reach a host.
            this.ProcessPendingActions();
        }

        private void ProcessPendingActions()
        {
            if (this.host == null)
            {
                return;
            }

            // Each item is dequeued before it is dispatched, so the whole queue drains and no item
            // is replayed twice.
            while (this.pendingActions.Any())
            {
                var dequeue = this.pendingActions.Dequeue();

                // Each case reads only the member that its factory filled. A kind with no matching
                // case is dropped.
                switch (dequeue.ActionType)
                {
                    case QueuedActionKind.Add:
                        this.host.EnqueueAddSaam(dequeue.Saam);
                        break;
                    case QueuedActionKind.Remove:
                        this.host.Remove(dequeue.Id);
                        break;
                    case QueuedActionKind.RemoveGroup:
                        this.host.RemoveGroup(dequeue.GroupName);
                        break;
                }
            }
        }

        /// <inheritdoc />
        public void UnBindHost(ISaamHostControl saamHostControl = null)
        {
            // With no earlier host, the current one stays bound, so the first host ever bound can
            // never be unbound.
            if (this.previousHosts.Count <= 0)
            {
                return;
            }

            // A null argument unbinds whichever host is current. A host other than the current one
            // is ignored, and the stack is left untouched.
            if (saamHostControl == null || this.host == saamHostControl)
            {
                this.host = this.previousHosts.Pop();
            }
        }

        private void AddSaam(SaamSettings settings)
        {
            if (this.host != null)
            {
                this.host.EnqueueAddSaam(settings);
            }
            else
            {
                this.pendingActions.Enqueue(QueuedNotificationAction.CreateAdd(settings));
            }
        }

        /// <inheritdoc />
        public void Display(Guid id, SaamMessageType type, bool canClose, bool canSuppress, string message, params LinkAction[] linkActions)
        {
            // Wraps the bare id in a NotificationKind with a null second argument and the shared
            // default link list, then reuses the kind overload.
            this.Display(new NotificationKind(id, null, NotificationDefaults.EmptyLinkList), type, canClose, canSuppress, message, linkActions);
        }

        /// <inheritdoc />
        public void Display(NotificationKind kind, SaamMessageType type, bool canClose, bool canSuppress, string message, params LinkAction[] linkActions)
        {
            // Packing all the values into one settings object lets the add be queued as a single
            // action when no host is bound.
            var settings = new SaamSettings(kind, type, canClose, canSuppress, message, linkActions);
            this.AddSaam(settings);
        }

        /// <inheritdoc />
        public void Remove(NotificationKind notificationKind)
        {
            if (this.host != null)
            {
                // Only the kind's Id reaches the host, so two kinds that share an id are removed
                // alike.
                this.host.Remove(notificationKind.Id);
            }
            else
            {
                this.pendingActions.Enqueue(QueuedNotificationAction.CreateRemove(notificationKind.Id));
            }
        }

        /// <inheritdoc />
        public void Remove(Guid id)
        {
            if (this.host != null)
            {
                this.host.Remove(id);
            }
            else
            {
                this.pendingActions.Enqueue(QueuedNotificationAction.CreateRemove(id));
            }
        }

        /// <inheritdoc />
        public void RemoveGroup(string groupName)
        {
            if (this.host != null)
            {
                this.host.RemoveGroup(groupName);
            }
            else
            {
                this.pendingActions.Enqueue(QueuedNotificationAction.CreateRemoveGroup(groupName));
            }
        }
    }
}
