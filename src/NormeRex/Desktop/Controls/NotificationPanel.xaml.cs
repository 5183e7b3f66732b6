/*
 * Shows a notification box whose icon is chosen by the Type dependency property. The icon is an
 * Image that the applied template must name "NotificationIcon". Both applying the template and
 * changing Type go through UpdateIcon, so the icon matches Type whichever happens first. If the
 * template has no such Image, no icon is set.
 */
#nullable enable
using System;
using

      System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NormeRex.Assets;
using NormeRex.Desktop.Controls;

namespace

          NormeRex.Desktop.Controls { using Notifications = global::NormeRex.Assets.Notifications; public enum NotificationPanelType { Information, Warning, Error, Note, Success }
public class NotificationPanel : ContentControl
{
    public static readonly DependencyProperty TypeProperty;
    private Image? notificationIcon;

    static NotificationPanel()
    {
        // Type defaults to Information, and each change refreshes the icon through
        // OnTypePropertyChanged.
        TypeProperty = DependencyProperty.Register(
            "Type", typeof(NotificationPanelType),
            typeof(NotificationPanel),
            new PropertyMetadata(NotificationPanelType.Information, OnTypePropertyChanged));

        // Tells WPF to find this control's default template under its own type key in theme
        // resources.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NotificationPanel),
            new FrameworkPropertyMetadata(
                typeof(NotificationPanel)));
    }

    public NotificationPanel()
    {
      
    }

    private static void OnTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var notificationPanel = ((NotificationPanel)d);
        notificationPanel.UpdateIcon();
    }

    public NotificationPanelType Type
    {
        get => ((NotificationPanelType)GetValue(TypeProperty));
        set => SetValue(TypeProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        notificationIcon =
            (GetTemplateChild("NotificationIcon") as Image);

        UpdateIcon();
    }

    private void UpdateIcon()
    {
        // Type may be set before the template exists, and OnApplyTemplate calls UpdateIcon later
        // to catch up.
        if (notificationIcon == null)
            return;

        notificationIcon.Source = (GetIconSource());
    }

    private ImageSource GetIconSource()
    {
        // A Type outside the five named members, such as (NotificationPanelType)7, throws here.
        var result = Type switch
        {
            NotificationPanelType.Information => Notifications.Information,
            NotificationPanelType.Warning => Notifications.Warning,
            NotificationPanelType.Error => Notifications.Error,
            NotificationPanelType.Note => Notifications.Note,
            NotificationPanelType.Success => Notifications.Success,
            _ => throw new ArgumentOutOfRangeException()
        };
        return result;
    }
}
}
