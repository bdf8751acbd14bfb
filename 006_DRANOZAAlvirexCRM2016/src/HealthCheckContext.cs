/*
 * Mutable result of one health check, with chainable setters that return the same instance. Clear
 * resets it to not-ok with an empty memo. Clone copies Ok and Memo only when clear is false.
 */
namespace DRANOZA.Alvirex.CRM2016
{
    public class HealthCheckContext
    {
        public bool Ok { get; set; }
        public string Memo { get; set; }
        public HealthCheckContext SetOk(bool value = true) { Ok = value; return this; }
        public HealthCheckContext SetMemo(string memo) { Memo = memo; return this; }
        public HealthCheckContext Clear() { Ok = false; Memo = ""; return this; }
        public HealthCheckContext Clone(bool clear = true) { return clear ? new HealthCheckContext() : new HealthCheckContext() { Ok = Ok, Memo = Memo }; }
    }
}
