/*
 * Implements the library logger interface as a sink that discards everything. Each logging method
 * has an empty virtual body, and the Format helpers only forward to those methods. Requires and
 * Ensures are the only members with an effect: they throw when their condition is false.
 */
using DRANOZA.Alvirex.BeldeTo;

namespace DRANOZA.Alvirex.BeldeTo.CRM2016
{
    public class NullLogger : Library.ILogger
    {


        #region alvirex

        /// <summary>
        /// Set only by the Type constructor; stays null when the string constructor is used.
        /// </summary>
        System.Type m_Type = null;

        public NullLogger(System.Type type)
        {
            this.m_Type = type;
        }




        /// <summary>
        /// Always yields null and discards assigned values, so code that reaches for a wrapped
        /// logger through this property gets nothing.
        /// </summary>
        public DRANOZA.ILogger Internal { get { return null; } set { } }

        public NullLogger(string tracesource)
        {

        }


        /// <summary>
        /// Because each empty method is virtual, a subclass can capture just the levels it needs;
        /// otherwise a call costs only the evaluation of its arguments.
        /// </summary>
        public virtual void Debug(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void Error(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void Warning(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void Start(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void ReturnsWithError(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void ReturnsOk(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void ReturnsFail(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void Returns(string MethodName, string fmt, string Message)
        {

        }

        public virtual void Informantion(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void CriticalError(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void CriticalInformation(string MethodName, string fmt, params object[] Params)
        {

        }

        public virtual void Talk(string MethodName, string fmt, params object[] Params)
        {

        }

        #endregion

        #region extend

        public virtual void Returns(bool result, string MethodName, string fmt, params object[] Params)
        {

        }

        /// <summary>
        /// Passes an empty method name, so an override of Informantion also receives these calls;
        /// the helpers below route the same way to Debug, Warning and Error.
        /// </summary>
        public void InfoFormat(string fmt, params object[] Params)
        {
            Informantion("", fmt, Params);
        }

        public void DebugFormat(string fmt, params object[] Params)
        {
            Debug("", fmt, Params);
        }

        public void WarnFormat(string fmt, params object[] Params)
        {
            Warning("", fmt, Params);
        }

        public void ErrorFormat(string fmt, params object[] Params)
        {
            Error("", fmt, Params);
        }

        #endregion

        #region ILogger 

        /// <summary>
        /// A false condition throws ArgumentException with fmt filled in from args by
        /// string.Format; a fmt that string.Format rejects throws from the formatting instead.
        /// </summary>
        public void Requires(bool condition, string fmt, params object[] args)
        {
            if (!condition)
                throw new System.ArgumentException(string.Format(fmt, args));
        }

        /// <summary>
        /// Same check as Requires, but a false condition throws InvalidProgramException, marking a
        /// broken result rather than a bad argument.
        /// </summary>
        public void Ensures(bool condition, string fmt, params object[] args)
        {
            if (!condition)
                throw new System.InvalidProgramException(string.Format(fmt, args));
        }

        #endregion

    }


}
