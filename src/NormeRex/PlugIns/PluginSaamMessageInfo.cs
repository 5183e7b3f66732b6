/*
 * Describes one plug-in notification for the host: a NotificationMessage with a fixed Guid and
 * default text, the message actually shown, its SaamMessageType, and whether it can be stopped,
 * raises the log view or points to a help topic. The known notifications are the public static
 * NotificationMessage fields declared here. GetKnownNotifications finds them by reflection, so a
 * new field of that exact type is listed with no further registration.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns;

namespace NormeRex.PlugIns
{
    [Serializable]
    public class PluginSaamMessageInfo
    {
        /// <summary>
        /// Each Guid is a fixed literal, so every notification keeps the same Id on every run.
        /// </summary>
        public static readonly NotificationMessage StandardCurveFitSampleOutsideOfTheRange =
            new NotificationMessage(new Guid("C9863279-5FC8-4A57-B7A6-9D65B6E727AC"),
                "Some of the samples are outside of the quantification range of the curve.");

        public static readonly NotificationMessage StandardCurveFitWeightMethodinfinite =
            new NotificationMessage(new Guid("EF14621F-0C63-43D4-876A-A45B7B47FC9C"),
                "Standard Curve Fit transform results a calibrator with infinite weight which may unexpectedly skew the fit. ");

        public static readonly NotificationMessage BestFitScoreAllZero = new NotificationMessage(new Guid("98547AC8-1371-45CF-881D-5E6BBFAC2758"),
            "When searching for the best fit all fits scored zero.");

        public static readonly NotificationMessage ConcentrationsContainsZero =
            new NotificationMessage(new Guid("CAA0C7E1-FAED-4054-96F4-25616AEE9BE0"),
                "Some of the concentrations are zero.");

        /// <summary>
        /// These two take their description from Strings rather than from a literal.
        /// </summary>
        public static readonly NotificationMessage CalculationErrorsOccured =
            new NotificationMessage(new Guid("6CD8A3E6-9800-4254-B4D6-44CC152A81CF"), Strings.CalculationErrorsOccured);

        public static readonly NotificationMessage EventGenerationFailedWarning =
            new NotificationMessage(new Guid("62ebcecf-a33f-4f33-8dbb-08af14065f77"), Strings.EventGenerationFailedWarning);

        /// <summary>
        /// Marked Serializable as well, because PluginSaamMessageInfo holds one in MessageInfo and
        /// binary serialization needs every field type to be serializable.
        /// </summary>
        [Serializable]
        public class NotificationMessage
        {
            /// <summary>
            /// Description may be left null.
            /// </summary>
            public NotificationMessage(Guid id, string description = null)
            {
                Id = id;
                Description = description;
            }

            public Guid Id { get; }
            public string Description { get; }
        }

        /// <summary>
        /// Derives canStopShowing from the type, and only Exclamation messages cannot be stopped:
        /// Warning gives true, Exclamation gives false.
        /// </summary>
        public PluginSaamMessageInfo(NotificationMessage messageInfo, string message, SaamMessageType type,
            bool shouldRaiseLogView = true, string helpTopicId = "")
            : this(messageInfo, message, type, type != SaamMessageType.Exclamation, shouldRaiseLogView, helpTopicId)
        {
        }

        /// <summary>
        /// Here canStopShowing is given explicitly, whatever the type.
        /// </summary>
        public PluginSaamMessageInfo(NotificationMessage messageInfo, string message, SaamMessageType type,
            bool canStopShowing, bool shouldRaiseLogView = true, string helpTopicId = "")
        {
            Type = type;
            MessageInfo = messageInfo;
            CanStopShowing = canStopShowing;
            Message = message;
            ShouldRaiseLogView = shouldRaiseLogView;
            HelpTopicId = helpTopicId;
        }

        public SaamMessageType Type { get; }
        public NotificationMessage MessageInfo { get; }
        public string Message { get; }
        public bool CanStopShowing { get; }
        /// <summary>
        /// Unlike the other properties, ShouldRaiseLogView and HelpTopicId can be changed after
        /// construction.
        /// </summary>
        public bool ShouldRaiseLogView { get; set; }
        public string HelpTopicId { get; set; }

        /// <summary>
        /// Lazily lists the six static notifications declared above.
        /// </summary>
        public static IEnumerable<NotificationMessage> GetKnownNotifications()
        {
            return NotificationExtensions.GetKnownNotifications<NotificationMessage>(typeof(PluginSaamMessageInfo));
        }
    }
}
