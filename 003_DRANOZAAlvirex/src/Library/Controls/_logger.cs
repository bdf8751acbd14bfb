/*
 * Turns logger calls into listener messages. Each override formats fmt with Params through
 * string.Format and passes the text to SendLog with a LogMessageType level and zero thread and
 * process ids; MethodName is not used. Calls it does not override, such as Warning or
 * Informantion, keep the empty bodies inherited from NullLogger.
 */
using DRANOZA.Alvirex.Library;
using System.Windows.Forms;

namespace DRANOZA.Alvirex.Library.Controls
{
  class _logger : NullLogger
  {
    private IListenerInterface m_Listener;

    public _logger(IListenerInterface listener)
      : base(typeof(_logger))
    {
      m_Listener = listener;
    }

    public override void Talk(string MethodName, string fmt, params object[] Params)
    {
      // string.Format throws if fmt is null or refers to an index beyond Params, so a bad format
      // string surfaces in the caller.
      string msg = string.Format(fmt, Params);
      m_Listener.SendLog(msg, (int)LogMessageType.Talk, 0, 0);
    }

    public override void Error(string MethodName, string fmt, params object[] Params)
    {
      string msg = string.Format(fmt, Params);
      m_Listener.SendLog(msg, (int)LogMessageType.Error, 0, 0);
    }

    public override void CriticalError(string MethodName, string fmt, params object[] Params)
    {
      string msg = string.Format(fmt, Params);
      m_Listener.SendLog(msg, (int)LogMessageType.CriticalError, 0, 0);
    }

    public override void Start(string MethodName, string fmt, params object[] Params)
    {
      string msg = string.Format(fmt, Params);
      m_Listener.SendLog(msg, (int)LogMessageType.Start, 0, 0);
    }

    public override void ReturnsOk(string MethodName, string fmt, params object[] Params)
    {
      string msg = string.Format(fmt, Params);
      m_Listener.SendLog(msg, (int)LogMessageType.Start, 0, 0);
    }

    public override void ReturnsFail(string MethodName, string fmt, params object[] Params)
    {
      string msg = string.Format(fmt, Params);
      m_Listener.SendLog(msg, (int)LogMessageType.Start, 0, 0);
    }

    public override void Debug(string MethodName, string fmt, params object[] Params)
    {
      string msg = string.Format(fmt, Params);
      m_Listener.SendLog(msg, (int)LogMessageType.Debug, 0, 0);
    }

    public override void ReturnsWithError(string MethodName, string fmt, params object[] Params)
    {
      string msg = string.Format(fmt, Params);
      // Sent at the same Error level as Error, so the listener receives both kinds identically.
      m_Listener.SendLog(msg, (int)LogMessageType.Error, 0, 0);
    }
  }
}
