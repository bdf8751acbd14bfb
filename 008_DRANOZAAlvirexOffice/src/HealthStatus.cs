using System;

namespace DRANOZA.Alvirex.Office
{
    public enum HealthStatus
    {
        NotDetermined = 0,
        Broken,
        NotBroken,
        Ok,
        Corrupt
    }

    /// <summary>
    /// A health outcome; a result made from an exception did not run to completion.
    /// </summary>
    public class ResultWIthStatus<T>
    {
        public ResultWIthStatus(T status) : this(status, null, null)
        {
        }

        public ResultWIthStatus(T status, string message, Exception exception)
        {
            Status = status;
            Message = message;
            Exception = exception;
        }

        public T Status { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
        public bool RanToCompletion => Exception == null;
    }

    /// <summary>
    /// A component that can check, and where it can repair, its own health.
    /// </summary>
    public interface IHealthServiceMethod
    {
        ResultWIthStatus<HealthStatus> CheckHealth();
    }
}
