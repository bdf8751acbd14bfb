/*
 * Hosts a text box that shows log output for one trace source and hands out a logger for that
 * source. GetLogger builds a listener that appends each message to the text box. It returns the
 * library logger when the native Alvirex library is available, or otherwise a _logger that writes
 * straight to that listener.
 */
using System;
using DRANOZA.Alvirex.Library;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Library.Controls
{
  public partial class LogBox : UserControl
  {
    public LogBox()
    {
      InitializeComponent();
    }

    public ILogger GetLogger(string traceSource)
    {
      // Stored so btnDetail_Click can reconfigure the same source, which means GetLogger must run
      // before that button is used.
      m_TarceSource = traceSource;
      this.lblTraceSource.Text = ".::Log::" + traceSource;
      listener = new _listener(traceSource, textBox1);
      ILogger log = null;

      if (NativeLibraryHelper.IsAlvirexLibraryAvailable)
      {
        NativeLibraryHelper.ConfigureTraceSource(traceSource, true, 5, false);
        log = Logger.GetLogger(traceSource);
      }
      else
        log = new _logger(listener);
      return log;
    }

    private void btnClear_Click(object sender, EventArgs e)
    {
      textBox1.Text = "";
    }

    private void btnDetail_Click(object sender, EventArgs e)
    {
      if (btnDetail.Checked)
      {
        // Checked switches the source to level 10, and unchecked returns it to the level 5 that
        // GetLogger sets.
        NativeLibraryHelper.ConfigureTraceSource(m_TarceSource, false, 10, false);
      }
      else
      {
        NativeLibraryHelper.ConfigureTraceSource(m_TarceSource, false, 5, false);
      }
    }

    public void Clear()
    {
      textBox1.Text = "";
    }

    private _listener listener;
    private string m_TarceSource;
  }

  class _listener : IListenerInterface
  {
    public _listener(string traceSource, TextBox txtBox)
    {
      try
      {
        // The listener passes itself as the callback. If construction throws, the exception is
        // swallowed and the text box is still attached.
        m_Listner = new AlvirexSafeListener(traceSource, this);
      }
      catch
      {
        m_Listner = null;
      }

      m_TextBox = txtBox;
    }

    void IListenerInterface.SendLog(string str, int iLevel, int threadID, int processID)
    {
      m_TextBox.AppendText(str + "\r\n");
    }

    private object m_Listner;
    private TextBox m_TextBox;
  }
}
