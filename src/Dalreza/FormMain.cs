/*
 * Empty main form that only builds its blank 400 by 300 designer window.
 */
using System.Windows.Forms;

namespace Dalreza
{
    public partial class FormMain : Form
    {
        public FormMain()
        {
            InitializeComponent();
        }
    }
}
