/*
 * Holds one health check outcome: a name, a description, an optional exception and a status. The
 * constructor sets all four, and the private setters keep them from changing afterwards.
 */
using System;

namespace DRANOZA.Alvirex.Library.Health
{
    public class HealthCheckResult
    {
        public string Name { get; private set; }
        public string Desription { get; private set; }
        public Exception Exception { get; private set; }
        public HealtCheckStatus Status { get; private set; }

        public HealthCheckResult(string name, string description, Exception exception, HealtCheckStatus status)
        {
            Name = name;
            Desription = description;
            Exception = exception;
            Status = status;
        }
    }
}
