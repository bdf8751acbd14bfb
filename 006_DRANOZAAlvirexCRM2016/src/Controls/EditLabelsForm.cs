using System.Collections;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.CRM2016
{
    /// <summary>
    /// Edits the selected translation labels in a grid; edits go straight into the bound rows.
    /// </summary>
    public class EditLabelsForm : Form
    {
        readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = true };

        public EditLabelsForm()
        {
            Text = "Edit Labels";
            Width = 800;
            Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(_grid);
        }

        public void Bind(IList labels)
        {
            _grid.DataSource = labels;
        }
    }
}
