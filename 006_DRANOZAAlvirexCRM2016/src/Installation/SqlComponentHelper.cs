/*
 * Checks whether the SQL components are present in the configured database. It takes the current
 * installation options and lets the caller adjust them first. Under impersonation, it builds a
 * connection string that includes the catalog and creates a connection through SqlHelper. It then
 * asks that helper whether the assembly exists.
 */
using System;
using DRANOZA.Alvirex.ServiceContext;
using System.Data.SqlClient;

namespace DRANOZA.Alvirex.CRM2016.Installation
{
    class SqlComponentHelper : ISqlComponentHelper
    {
        private IInstallationContext _context;
        protected static ILogger log = DRANOZA.GNExtensions.GetLogger(typeof(SqlComponentHelper));

        public SqlComponentHelper()
        {
            _context = ServiceContext<IInstallationContext>.Instance;
        }

        public bool VerifySqlComponents(Action<InstallationOptions> configure = null)
        {
            bool result = false;
            var options = InstallationOptions.Current;
            if (configure != null)
                configure(options);
            try
            {
                options.ImpersonatedInvoke(() =>
                {
                    var conn_str = options.GetSqlInstance(withCatalog: true, forceOverwrite: true);
                    var h = new SqlHelper();
                    var conn = h.CreateSQLConnection(conn_str);

                    // The assembly check runs only on a non-null connection, so a failed
                    // connection leaves the result false.
                    result = conn != null && h.AssemblyExists(conn);

                });

            }
            catch (Exception exx)
            {
                log.ErrorFormat("An error occured while trying to 'verify sql components.'. Error: '{0}' ", exx.Message);
                // Rethrows only when HandleException returns true; otherwise the error is logged
                // and false is returned.
                if (log.HandleException(exx)) throw;
            }
            return result;
        }
    }
}
