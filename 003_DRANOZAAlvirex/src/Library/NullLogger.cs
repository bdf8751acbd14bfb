using System;
using System.Diagnostics;
using System.Security.Permissions;
using System.Security;
using DRANOZA.Alvirex.ServiceContext;

namespace DRANOZA.Alvirex.Library
{
  /// <summary>
  /// Null logger decorator instance that simply provides an empty implementation of the ILogger interface.
  /// </summary>
  public class NullLogger : ILogger
  {
    /// <summary>
    /// Creates an instance of the <see cref="NullLogger"/> using the specified type.
    /// </summary>
    /// <param name="type">The type for which this logger is to be used. In this implementation this parameter is ignored.</param>
    public NullLogger(Type type)
    {
      m_Type = type;
    }

    /// <summary>
    /// Creates an instance of the <see cref="NullLogger"/> using the specified source the log messages originate from.
    /// </summary>
    /// <param name="tracesource">The name of the tracesource for which this logger is used. In this implementation this parameter is ignored.</param>
    public NullLogger(string tracesource)
    {
    }

    /// <summary>
    /// Access to teh service context of the logger.
    /// </summary>
    /// <value></value>
    public IServiceContext Context
    {
      get
      {
        // Read from ServiceContextBase.Current on every access, not captured when the logger is
        // built.
        return ServiceContextBase.Current;
      }
    }
    /// <summary>
    /// Gets or sets the internal logger instance used by this wrapper.
    /// </summary>
    /// <value></value>
    /// <remarks>
    /// In this implementation the get accessor returns <strong>null</strong>/<strong>Nothing</strong> and the set accessor ignores the value set.
    /// </remarks>
    public DRANOZA.ILogger Internal
    {
      get
      {
        // Always null, and the setter drops its value, so this logger never exposes an inner
        // logger.
        return null;
      }
      set
      {
      }
    }
    /// <summary>
    /// Records a debug message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void Debug(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records an error message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void Error(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records a warning message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void Warning(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records a method start message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void Start(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records a method return with error message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void ReturnsWithError(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records a method return OK message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void ReturnsOk(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records a method return fail message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void ReturnsFail(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records the return value of a call. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Message">The message to record.</param>
    public virtual void Returns(string MethodName, string fmt, string Message)
    {
    }

    /// <summary>
    /// Records an informational message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void Informantion(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records a critical error message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void CriticalError(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records a critical information message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void CriticalInformation(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Talks to the user with a message. NO-OP!
    /// </summary>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void Talk(string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Records a return value along with a call name. NO-OP!
    /// </summary>
    /// <param name="result">The result of the call. True means sucess.</param>
    /// <param name="MethodName">Name of the method where the error occurred (typically System.Reflection.MethodInfo.GetCurrentMethod().Name).</param>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Optional string format arguments to be inserted in the final message string.</param>
    public virtual void Returns(bool result, string MethodName, string fmt, params object[] Params)
    {
    }

    /// <summary>
    /// Logs informational status message. Internally call the Information method.
    /// </summary>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Parameters of the format string.</param>
    public void InfoFormat(string fmt, params object[] Params)
    {
      // The call is virtual, so a subclass that overrides Informantion receives this message with
      // an empty method name.
      this.Informantion("", fmt, Params);
    }

    /// <summary>
    /// Logs debug status message. Internally calls the Debug method.
    /// </summary>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Parameters of the format string.</param>
    public void DebugFormat(string fmt, params object[] Params)
    {
      // Virtual dispatch: an overriding Debug receives this call with an empty method name.
      this.Debug("", fmt, Params);
    }

    /// <summary>
    /// Logs warning status message. Internally calls the Warning method.
    /// </summary>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Parameters of the format string.</param>
    public void WarnFormat(string fmt, params object[] Params)
    {
      // Virtual dispatch: an overriding Warning receives this call with an empty method name.
      this.Warning("", fmt, Params);
    }

    /// <summary>
    /// Logs error status message. Internally calls the Error method.
    /// </summary>
    /// <param name="fmt">The format string of the message.</param>
    /// <param name="Params">Parameters of the format string.</param>
    public void ErrorFormat(string fmt, params object[] Params)
    {
      // Virtual dispatch: an overriding Error receives this call with an empty method name.
      this.Error("", fmt, Params);
    }

    /// <summary>
    /// Check whether the condition is true; else raises an exception. A function is considered to have met this requirement if this statement does not raise an exception.
    /// </summary>
    /// <param name="condition">The condition to test for.</param>
    /// <param name="fmt">The format string describing the condition.</param>
    /// <param name="args">Format parameters if any.</param>
    public void Requires(bool condition, string fmt, params object[] args)
    {
      // Unlike the logging members, this check is not a no-op. The message is formatted only when
      // the check fails; a format string whose placeholders exceed args then throws
      // FormatException instead of ArgumentException.
      if (!condition)
        throw new ArgumentException(string.Format(fmt, args));
    }

    /// <summary>
    /// Check whether the condition is true; else raises an exception. A function is considered to end gracefully if this statement does not raise an exception.
    /// </summary>
    /// <param name="condition">A condition to test for.</param>
    /// <param name="fmt">The format string describing the condition.</param>
    /// <param name="args">Format parameters if any.</param>
    public void Ensures(bool condition, string fmt, params object[] args)
    {
      // Throws InvalidProgramException, whereas Requires throws ArgumentException.
      if (!condition)
        throw new InvalidProgramException(string.Format(fmt, args));

    }

    private Type m_Type;
  }
}
