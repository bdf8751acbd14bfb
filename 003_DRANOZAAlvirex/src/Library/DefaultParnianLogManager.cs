/*
 * Supplies a log manager that returns null for every logger request and always reports Log2Parnian
 * as false.
 */
using System;

namespace DRANOZA.Alvirex.Library
{
    internal class DefaultParnianLogManager : IParnianLogManager
    {
        public ILogger InternalGetLogger(Type type)
        {
            return null;
        }

        public bool Log2Parnian
        {
            get { return false; }
        }
    }
}
