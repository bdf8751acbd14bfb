/*
 * Holds an empty definition class and a helper whose one method is a logging skeleton. The
 * skeleton has an empty try, logs and rethrows any exception, then logs a false result through the
 * logger created in the constructor.
 */
using System;

using Microsoft.Win32;
using System.Windows.Forms;
using DRANOZA.Alvirex.Library;


namespace DRANOZA.Alvirex.Library.Services.Depreciated
{
    public class OfficeAddinDefintion
    {
        public OfficeAddinDefintion()
        {
        }

    }

    public class OfficeApplicationHelper
    {
        ILogger logger = null;

        public OfficeApplicationHelper()
        {
            logger = Library.Logger.GetLogger(typeof(OfficeApplicationHelper));
        }

        void Method()
        {
            bool SuccessfulOperation = false;
            // Concatenating a Type with a string uses the type's full name, not the short Name
            // used in the other services.
            string _name = typeof(OfficeApplicationHelper) + ".Method";
            try
            {

            }
            catch (Exception ex)
            {

                logger.ReturnsWithError(_name, "{0}", ex.Message);
                throw;
            }
            logger.Returns(SuccessfulOperation, _name);

        }

    }
}
