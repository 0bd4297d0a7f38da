/*
 * Empty form that only builds its blank 400 by 300 designer window.
 */
using System.Windows.Forms;

namespace Dalreza.Test
{
    public partial class FormBradenexBarcode : Form
    {
        public FormBradenexBarcode()
        {
            InitializeComponent();
        }
    }
}
