/*
 * Shows a DiagnosticsItems set in a read-only grid and runs it. Assigning Items binds the grid.
 * The toolbar button runs Install or Uninstall according to the parent form's mode, and both
 * methods rebind the grid so DataBindingComplete fires again. That handler relabels and hides data
 * columns and sets each row's status icon from its Status text, so the icons change only on a
 * rebind.
 */
using DRANOZA.Alvirex.Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Library.Controls
{
  public partial class DiagnosticControl : UserControl, IDiagnosticsComponent
  {
    public DiagnosticControl()
    {
      InitializeComponent();
    }

    private void DiagnosticControl_Load(object sender, EventArgs e)
    {
      // Turned off only here, so binding Items before Load lets the grid generate its own columns
      // alongside the designer ones.
      dataGridView1.AutoGenerateColumns = false;
      InitialzieGrid();
    }

    private void InitialzieGrid()
    {
      LoadGrid();
    }
    private void LoadGrid()
    {
    }

    private void OnDataSourceChanged()
    {
    }

    private void toolStripButton1_Click(object sender, EventArgs e)
    {
      
      // This default applies when the control is not hosted in a ModuleBaseForm, and it leads to
      // Install below.
      Library.ModuleBaseForm.FormMode mode = Library.ModuleBaseForm.FormMode.FM_DIAGONIZE;

      Library.ModuleBaseForm frm = this.ParentForm as Library.ModuleBaseForm;
      if (frm != null)
        mode = frm.Mode;

      switch (mode)
      {
        case Library.ModuleBaseForm.FormMode.FM_ENABLE:
          this.Install();
          break;
        case Library.ModuleBaseForm.FormMode.FM_DISABLE:
          this.Uninstall();
          break;
        default:
          this.Install();
          break;
      }
    }

    #region Properties
    public DiagnosticsItems Items
    {
      set
      {
        m_Items = value;
        dataGridView1.DataSource = m_Items;
      }
      get
      {
        return m_Items;
      }
    }

    /// <summary>
    /// Items must be set first. Binding to null and back makes the grid re-read the items and raise
    /// DataBindingComplete, which redraws the status icons.
    /// </summary>
    public bool Install()
    {
      bool result = m_Items.Install();
      dataGridView1.DataSource = null;
      dataGridView1.DataSource = m_Items;
      return result;
    }

    public bool Uninstall()
    {
      bool result = m_Items.Uninstall();
      dataGridView1.DataSource = null;
      dataGridView1.DataSource = m_Items;
      return result;
    }

    #endregion

    private DiagnosticsItems m_Items;

    private void dataGridView1_DataSourceChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Looks a column up by Name, not by DataPropertyName; a missing name or any exception returns
    /// false.
    /// </summary>
    private bool HasColumn(string columnName)
    {
      try
      {
        var col = dataGridView1.Columns[columnName];
        return col != null;
      }
      catch
      {
      }
      return false;
    }

    private void dataGridView1_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
    {
      // Skips the binding pass raised while Install or Uninstall briefly bind to null.
      if (dataGridView1.DataSource == null)
        return;

      if (!HasColumn("ImageStatus"))
      {
        // Uses integer arithmetic: a grid 364 wide gives (364 - 60) / 3 = 101 for the first
        // column.
        dataGridView1.Columns[0].Width = (int)((dataGridView1.Width-60) / 3 * 1);
        dataGridView1.RowHeadersVisible = false;
        var imgColumn = new System.Windows.Forms.DataGridViewImageColumn();
        imgColumn.HeaderText = @"وضعیت";
        imgColumn.Image = null;
        imgColumn.Name = "ImageStatus";
        imgColumn.Width = 50;
        dataGridView1.Columns.Insert(0, imgColumn);
      }

      if (HasColumn("Caption"))
      {
        dataGridView1.Columns["Caption"].HeaderText = @"عنوان";
      }

      if (HasColumn("Description"))
      {
        dataGridView1.Columns["Description"].HeaderText = @"توضیحات";
        // With a grid width of 364, this gives (364 - 60) * 2 / 3 = 202.
        dataGridView1.Columns["Description"].Width = (int)((dataGridView1.Width - 60) * 2 / 3);
      }

      if (HasColumn("Status"))
      {
        dataGridView1.Columns["Status"].HeaderText = @"وضعیت";
        dataGridView1.Columns["Status"].Visible = false;
      }

      if (HasColumn("IsMandatory"))
      {
        dataGridView1.Columns["IsMandatory"].HeaderText = @"الزامی نصب";
        dataGridView1.Columns["IsMandatory"].Visible = false;
      }

      if (HasColumn("IsMandatoryUninstall"))
      {
        dataGridView1.Columns["IsMandatoryUninstall"].HeaderText = @"الزامی برای حذف";
        dataGridView1.Columns["IsMandatoryUninstall"].Visible = false;
      }

      // Fill Image Column

      foreach (DataGridViewRow row in dataGridView1.Rows)
      {
        var cell = row.Cells["ImageStatus"] as DataGridViewImageCell;
        
        // Each row needs a non-null Status value, since ToString is called on it directly. Values
        // other than the three listed leave the cell's image as it was.
        string sStatus = row.Cells["Status"].Value.ToString();

        switch (sStatus)
        {
          case "DS_None":
            cell.Value = Common.None_yellow.ToBitmap();
            break;
          case "DS_Success":
            cell.Value = Common.Succeed_green.ToBitmap();
            break;
          case "DS_Fail":
            cell.Value = Common.Installed_Red.ToBitmap();
            break;
          default:
            break;
        }

      }
    }

    private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {

    }
  }
}
