/*
 * Carries organization names and one untyped object as an operation's result.
 */
using System;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    public class OpertaionResults
    {
        public string[] OrganizationNames { get; set; }
        public object Object { get; set; }
    }
}
