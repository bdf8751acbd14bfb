/*
 * Provides an exception base class whose message can be set or replaced after construction using
 * composite format arguments, and whose error code is stored in HResult. Formatting goes through
 * TryFormatString, which falls back to the raw format string when string.Format throws. The static
 * Throw<T> and Create helpers build and configure an exception and return it without throwing,
 * leaving the throw to the caller.
 */
namespace DRANOZA.Alvirex.Exceptions
{
using System;

    public class ExceptionBase : Exception
    {
        protected string _message = null;
        public override string Message
        {
            get
            {
                // Once SetMessage has run, its text replaces the message given to the base
                // constructor.
                return _message == null ? base.Message : _message;
            }
        }
        public int ErrorCode
        {
            get { return HResult; }
        }
        public void SetErrorCode(int value)
        {
            HResult = value;
        }


        public Exception SetMessage(string fmt, params object[] args)
        {
            _message = TryFormatString(fmt, args);
            return this;
        }

        /// <summary>
        /// Example: "Count {0" makes string.Format throw FormatException, so "Count {0" comes back
        /// unchanged.
        /// </summary>
        public static string TryFormatString(string fmt, params object[] args)
        {
            try
            {
                return string.Format(fmt, args);
            }
            catch { }
            return fmt;
        }

        public ExceptionBase()
            : base()
         {
         }

        public ExceptionBase(string message
            , params object[] args)
            : base(TryFormatString(message, args))
         {
         }

        public ExceptionBase(string message
            , Exception inner
            , params object[] args)
            : base(TryFormatString(message, args), inner)
         {

         }
        /// <summary>
        /// Creates an new Exception without throw it!
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="message"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static T Throw<T>(string message, params object[] args) where T: ExceptionBase, new()
        {
            var e = new T();
            // An empty or null message leaves T's default message in place.
            if (!string.IsNullOrEmpty(message))
                e.SetMessage( message, args);
            return e;
        }
        /// <summary>
        /// Creates an new Exception without throw it!
        /// </summary>
        /// <param name="code"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static ExceptionBase Create(int code, string message, params object[] args)
        {
            var e = new ExceptionBase();
            e.SetErrorCode(code);
            if (!string.IsNullOrEmpty(message))
                e.SetMessage(message, args);
            return e;
        }
    }
}
