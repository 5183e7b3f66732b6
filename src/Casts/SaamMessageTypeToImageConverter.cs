/*
 * Turns a bound SaamMessageType value into the matching Notifications image for display. The
 * conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using NormeRex.Assets;
using NormeRex.PlugIns.Saam;

namespace Casts
{
    class SaamMessageTypeToImageConverter : IValueConverter
    {
        public SaamMessageTypeToImageConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws when the bound value is null or is not a SaamMessageType.
            var messageType = (SaamMessageType)value;

            return Convert(messageType);
        }

        private ImageSource Convert(SaamMessageType type)
        {
            // Only Information, Warning and Error have images; any other value, such as an
            // undefined integer cast to the enum, throws.
            return type switch
            {
                SaamMessageType.Information => Notifications.Information,
                SaamMessageType.Warning => Notifications.Warning,
                SaamMessageType.Error => Notifications.Error,
                _ => throw new ArgumentOutOfRangeException("type", type, "Unsupported value!")
            };
        }

        /// <summary>
        /// A TwoWay binding that calls back through this converter would throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
