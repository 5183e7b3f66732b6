using System.Windows.Forms;

namespace SecureFileOp
{
    /// <summary>
    /// Asks for the name of the copy: shows the proposed name (without extension) and returns OK with the
    /// name as the user left it, or Cancel.
    /// </summary>
    public partial class FormDuplicate : Form
    {
        public FormDuplicate()
        {
            InitializeComponent();
        }

        public string FileName
        {
            get { return textBoxFileName.Text; }
            set { textBoxFileName.Text = value; }
        }
    }
}
