/*
 * Builds a form whose only content is one browser control filling it.
 */
using System.Windows.Forms;
using DRANOZA.Alvirex.Library.Controls;

namespace DRANOZA.Alvirex.Library.Alvirex.Controls
{
    public partial class FeaturesForm : Form
    {
        public FeaturesForm()
        {
            InitializeComponent();
        }
    }
}
