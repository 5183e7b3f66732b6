namespace NormeRex.Security.UserManagement
{
    /// <summary>
    /// Interaction logic for EditGroupControl.xaml: the group's name, description and rights, bound to
    /// the edit window's AuthorisationGroupViewModel.
    /// </summary>
    public partial class EditGroupControl
    {
        public EditGroupControl()
        {
            InitializeComponent();
        }
    }
}
