/*
 * Writes each log call as one "Method->message" line to both the console and the debug output.
 * Each override formats its arguments and passes a numeric level to SendLog, and that level does
 * not appear in the written line. Start, ReturnsOk and ReturnsFail add a prefix to the text before
 * it is written.
 */
using System;
using System.Diagnostics;

namespace DRANOZA.Alvirex.Library
{
    public class ConsoleLogger : NullLogger
    {

        public ConsoleLogger(Type type)
            : base(type)
        {
        }

        public ConsoleLogger(string type)
            : base(type)
        {
        }

        /// <summary>
        /// Formats fmt with Params and writes the same "Method-&gt;message" text twice, first to
        /// standard output and then to System.Diagnostics.Debug.
        /// </summary>
        void SendLog(string MethodName, int logeLevel, string fmt, params object[] Params)
        {
            string msg = string.Format(fmt, Params);
            Console.WriteLine("{0}->{1}", MethodName, msg);
            System.Diagnostics.Debug.WriteLine(string.Format("{0}->{1}", MethodName, msg));
        }

        #region ConsoleLogger Members

        public override void Debug(string MethodName, string fmt, params object[] Params)
        {
            SendLog(MethodName, 8, fmt, Params);
        }

        public override void Start(string MethodName, string fmt, params object[] Params)
        {
            // Formats first, then passes the result as an argument rather than as the format, so
            // braces in it are not read again; Start("Init","{0} items",3) writes "Init->Starts :3
            // items".
            string msg = string.Format(fmt, Params);
            SendLog(MethodName, 6, "Starts :{0}",msg);
        }

        

        public override void ReturnsOk(string MethodName, string fmt, params object[] Params)
        {
            string msg = string.Format(fmt, Params);
            SendLog(MethodName, 6, "Succeeds :{0}", msg);
        }

        public override void ReturnsFail(string MethodName, string fmt, params object[] Params)
        {
            string msg = string.Format(fmt, Params);
           SendLog(MethodName, 6, "Failed :{0}", msg);
        }

        /// <summary>
        /// Picks the "Succeeds" or "Failed" prefix from result.
        /// </summary>
        public override void Returns(bool result, string MethodName, string fmt, params object[] Params)
        {
            if (result)
                ReturnsOk(MethodName, fmt, Params);
            else
                ReturnsFail(MethodName, fmt, Params);
        }

        public override void Talk(string MethodName, string fmt, params object[] Params)
        {
            SendLog(MethodName, 5, fmt, Params);
        }

        public override void Error(string MethodName, string fmt, params object[] Params)
        {
            SendLog(MethodName, 2, fmt, Params);
        }

        public override void CriticalError(string MethodName, string fmt, params object[] Params)
        {
            SendLog(MethodName, 0, fmt, Params);
        }

       
        /// <summary>
        /// Shares level 0 with CriticalError.
        /// </summary>
        public override void CriticalInformation(string MethodName, string fmt, params object[] Params)
        {
            SendLog(MethodName, 0, fmt, Params);
        }

        /// <summary>
        /// Sent through Error, so it carries level 2 like any error.
        /// </summary>
        public override void ReturnsWithError(string MethodName, string fmt, params object[] Params)
        {
            Error(MethodName, fmt, Params);
        }

        public override void Warning(string MethodName, string fmt, params object[] Params)
        {
            SendLog(MethodName, 3, fmt, Params);
        }


        public override void Informantion(string MethodName, string fmt, params object[] Params)
        {
            SendLog(MethodName, 7, fmt, Params);
        }

        #endregion
    }
}
