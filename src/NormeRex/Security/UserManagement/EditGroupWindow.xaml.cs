using System;
using System.Windows;
using NormeRex.Security.UserManagement.ViewModels;

namespace NormeRex.Security.UserManagement
{
    /// <summary>
    /// Interaction logic for EditGroupWindow.xaml: the group of its data context edited; OK closes it only when
    /// the validator given finds no error in the group (the error is shown otherwise).
    /// </summary>
    public partial class EditGroupWindow : Window
    {
        private readonly Action _resetTimeOutAction;
        private readonly Func<GroupViewModel, string> _validator;

        public EditGroupWindow(Action resetTimeOutAction, Func<GroupViewModel, string> validator)
        {
            if (resetTimeOutAction == null) throw new ArgumentNullException("resetTimeOutAction");
            if (validator == null) throw new ArgumentNullException("validator");
            _resetTimeOutAction = resetTimeOutAction;
            _validator = validator;
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _resetTimeOutAction();
            string error = _validator((GroupViewModel)DataContext);
            if (error != null)
            {
                ErrorTextBlock.Text = error;
                ErrorTextBlock.Visibility = Visibility.Visible;
                return;
            }
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _resetTimeOutAction();
            DialogResult = false;
        }
    }
}
