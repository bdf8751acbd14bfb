/*
 * Registers a SQL CLR date-part function on a SQL Server instance and reports on its state. A
 * connection from CreateSQLConnection, opened against master with Windows authentication, is
 * passed to every other method. Install checks and changes server options, drops any earlier
 * function and assembly, then runs InstallForSQLInstance. That method uploads the assembly holding
 * PersianDatePart as a hex literal, binds GNDatePart to one of its methods and grants execute on
 * it. Most methods catch their own errors and turn them into a false result, a null or a log
 * entry, so callers learn of failure from return values rather than exceptions.
 */
namespace DRANOZA.Alvirex.CRM2016
{
    using Installation;
    using DRANOZA;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Windows.Forms;

    using DRANOZA.Alvirex.CRM.TSQL;


    public class SqlHelper
    {
        #region Properties
        /// <summary>
        /// One logger shared by all instances, written to under the method name given as the first
        /// argument.
        /// </summary>
        protected static readonly ILogger log = typeof(SqlHelper).GetLogger();

        #endregion

        #region Methods

        bool ShowError(string msg)
        {
            try
            {
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Creates new connection to the Sql-server instance.
        /// </summary>
        /// <param name="sqlInstance">'.' for local instance or 'SomeServer'.</param>
        /// <returns></returns>
        public SqlConnection CreateSQLConnection(string sqlInstance)
        {
            // Used only as the logging tag.
            var METHODNAME = "CreateSQLConnection";
            try
            {
                // For an input of "." this builds "Server=.; Database=master; Integrated
                // Security=True;", so later CREATE statements run in master.
                var sconstring = string.Format("Server={0}; Database=master; Integrated Security=True;", sqlInstance);

                var scon = new SqlConnection(sconstring);
                // The connection is returned already open; the caller owns it and must close it.
                scon.Open();

                return scon;
            }
            catch (Exception ex)
            {
                log.Error(METHODNAME, "Failed to create SqlConnection. Instance: '{0}', Error: '{1}'", sqlInstance, ex.Message);
                // Any failure, whether a bad instance name, a refused login or a timeout, becomes
                // null, so callers must test for null before use.
                return null;
            }
        }

        #region "CLR Utils"
        /// <summary>
        /// The single source for the CLR type; the assembly name, class name and method name below
        /// are all derived from it.
        /// </summary>
        Type GetDatePartType()
        {
            return typeof(PersianDatePart);
        }
        string SqlAssemblyName
        {
            get
            {
                // The assembly's simple name serves as the SQL assembly name in CREATE, DROP and
                // the sys.assemblies lookup, so all of these stay in step.
                return GetDatePartType().Assembly.GetName().Name;
            }
        }

        public string DatePartClassName
        {
            get
            {
                // Full namespace-qualified name, used as the class part of EXTERNAL NAME.
                return GetDatePartType().FullName;
            }
        }
        public string DatePartMethodName
        {
            get
            {
                // Takes the first public method whose name contains "Part". Reflection gives no
                // fixed method order, so the type should have only one such method.
                var method = GetDatePartType().GetMethods().Where(x => x.Name.Contains("Part")).FirstOrDefault();
                // An empty string here would leave the EXTERNAL NAME clause with an empty method
                // part.
                return method == null ? "" : method.Name;
            }
        }
        string SqlFunctioName
        {
            // Name of the T-SQL function created in dbo, also used when testing for it and
            // dropping it.
            get { return "GNDatePart"; }
        }

        #endregion

        /// <summary>
        /// Checks weather CLR is enabled on Sql Server Instance 
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        public bool IsClrEnabled(SqlConnection con)
        {
            var cmd = con.CreateCommand();
            var fnExist = false;
            try
            {
                // sys.configurations holds one row per option; value is the configured setting,
                // which may differ from the running value until RECONFIGURE.
                cmd.CommandText = "SELECT value FROM sys.configurations  WHERE name = 'clr enabled'";
                var dr = cmd.ExecuteReader();

                // True only when a row exists and its first column reads "1"; a missing row or
                // null value gives false.
                fnExist = dr.Read() && dr.FieldCount > 0 && dr.GetFieldValue<object>(0) != null && dr.GetFieldValue<object>(0).ToString() == "1";
                // On an exception this line is skipped and the reader stays open; the result is
                // still false.
                dr.Close();
            }
            catch
            {
            }
            return fnExist;
        }

        /// <summary>
        /// Checks if Clr Strict Security is enabled.
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        public bool IsClrStricSecutityEnabled(SqlConnection con)
        {
            var cmd = con.CreateCommand();
            var fnExist = false;
            try
            {
                cmd.CommandText = "SELECT value FROM sys.configurations  WHERE name = 'clr strict security'";
                var dr = cmd.ExecuteReader();

                // Same test as IsClrEnabled, applied to the 'clr strict security' row.
                fnExist = dr.Read() && dr.FieldCount > 0 && dr.GetFieldValue<object>(0) != null && dr.GetFieldValue<object>(0).ToString() == "1";
                dr.Close();
            }
            catch
            {
            }
            return fnExist;
        }

        /// <summary>
        /// Checks weather Advanced options is enebled or not.
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        public bool IsShowAdvancedOptionsEnabled(SqlConnection con)
        {
            var cmd = con.CreateCommand();
            var fnExist = false;
            try
            {
                cmd.CommandText = "SELECT value FROM sys.configurations  WHERE name = 'show advanced options'";
                var dr = cmd.ExecuteReader();

                // Same test as IsClrEnabled, applied to the 'show advanced options' row.
                fnExist = dr.Read() && dr.FieldCount > 0 && dr.GetFieldValue<object>(0) != null && dr.GetFieldValue<object>(0).ToString() == "1";
                dr.Close();
            }
            catch
            {
            }
            return fnExist;
        }

        /// <summary>
        /// Enables Advanced options if disabled.
        /// </summary>
        /// <param name="scon"></param>
        /// <returns></returns>
        public bool EnableShowAdvancedOptions(SqlConnection scon)
        {
            var methodName = "EnableCLRExecution";
            SqlCommand cmd;
            try
            {
                log.Debug(methodName, "Trying to 'Disable Clr Strict Security'.");

                cmd = scon.CreateCommand();
                // sp_configure only stores the new value; the RECONFIGURE below is what puts it
                // into effect.
                cmd.CommandText = "sp_configure 'show advanced options', 1";
                cmd.ExecuteNonQuery();
                log.Informantion(methodName, "'Show Advanced Options' Successfully Enabled.");
            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Enable Show advanced Options'. Error: '{0}'", ex.Message);
                return false;
            }
            try
            {
                // Reuses the command created in the first block, which is the only path that
                // reaches here.
                cmd.CommandText = "reconfigure with override";
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Enable Show Advanced Options'. Error:{0}", ex.Message);
                return false;
            }

            // True only when both the setting and the RECONFIGURE succeeded.
            return true;
        }

        public bool EnableCLRExecution(SqlConnection scon)
        {
            var methodName = "EnableCLRExecution";
            SqlCommand cmd;
            try
            {
                log.Debug(methodName, "Trying to 'Enable Clr Execution'.");

                cmd = scon.CreateCommand();
                // Both steps mirror EnableShowAdvancedOptions: set 'clr enabled' to 1, then apply
                // it with RECONFIGURE.
                cmd.CommandText = "sp_configure 'clr enabled', 1";
                cmd.ExecuteNonQuery();

                log.Informantion(methodName, "'Clr Execution' Successfully Enabled.");
            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Enable Clr Execution'. Error: '{0}'", ex.Message);
                return false;
            }
            try
            {
                cmd.CommandText = "reconfigure with override";
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Enable Clr Execution'. Error:{0}", ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disables Clr Strict Security.
        /// </summary>
        /// <param name="scon"></param>
        /// <returns></returns>
        public bool DisableCLRStrictSecurity(SqlConnection scon)
        {
            var methodName = "EnableCLRExecution";
            SqlCommand cmd;
            try
            {
                log.Debug(methodName, "Trying to 'Disable Clr Strict Security'.");

                cmd = scon.CreateCommand();
                // 'clr strict security' is an advanced option, so show advanced options is set
                // first in the same method.
                cmd.CommandText = "sp_configure 'show advanced options', 1";
                cmd.ExecuteNonQuery();

                // A new command replaces the first; the RECONFIGURE below runs on this second
                // command.
                cmd = scon.CreateCommand();
                cmd.CommandText = "sp_configure 'clr strict security', 0";
                cmd.ExecuteNonQuery();

                log.Informantion(methodName, "'Clr Strict Security ' Successfully Disabled.");
            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Disable Clr Strict Security'. Error: '{0}'", ex.Message);
                return false;
            }
            try
            {
                // One RECONFIGURE applies both changes made above.
                cmd.CommandText = "reconfigure with override";
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                log.Error(methodName, "An error occured while trying to 'Enable Clr Execution'. Error:{0}", ex.Message);
                return false;
            }

            return true;
        }
        private static string GetHexString(string assemblyPath)
        {
            // Relative paths are resolved against the process's current directory.
            if (!Path.IsPathRooted(assemblyPath))
                assemblyPath = Path.Combine(Environment.CurrentDirectory, assemblyPath);
            var hex = new System.Text.StringBuilder();
            hex.Append("0x");
            using (FileStream fs = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int b = fs.ReadByte();
                while (b > -1)
                {
                    // Each byte becomes two uppercase hex digits, so bytes 10 and 255 give
                    // "0x0AFF", a binary literal usable directly in CREATE ASSEMBLY.
                    hex.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                    b = fs.ReadByte();
                }
            }
            return hex.ToString();
        }

        public bool InstallForSQLInstance(SqlConnection scon)
        {
            var METHODNAME = "InstallForSQLInstance";
            // The assembly file that contains PersianDatePart is the one uploaded to the server.
            var assemblyPath = typeof(PersianDatePart).Assembly.Location;

            // Called outside any try block, so an unreadable file throws out of this method rather
            // than returning false.
            var hex = GetHexString(assemblyPath);

            var assemblyMethod = DatePartMethodName;
            SqlCommand cmd;
            try
            {
                log.Debug(METHODNAME, "Trying to install SqlCLR assembly: {0}", assemblyPath);

                cmd = scon.CreateCommand();
                // SAFE permission set; the name comes from SqlAssemblyName and the bytes are
                // inlined as the hex literal.
                cmd.CommandText = string.Format("CREATE ASSEMBLY [{0}] FROM {1} WITH PERMISSION_SET = SAFE", SqlAssemblyName, hex);
                cmd.ExecuteNonQuery();
                log.Informantion(METHODNAME, "SqlCLR Assembly Successfully Installed.");
            }
            catch (Exception ex)
            {
                log.Error(METHODNAME, "An error occured while trying to install Clr Assembly. Error:{0}", ex.Message);
                return false;
            }
            try
            {
                // The SQL signature, two nvarchar(40) inputs and an INT result, must match the CLR
                // method's parameters and return type for CREATE FUNCTION to succeed.
                var cmdText = string.Format("CREATE FUNCTION dbo.{0}(@part nvarchar(40), @dt nvarchar(40)) RETURNS INT ", SqlFunctioName);
                // EXTERNAL NAME takes the form [assembly].[class].[method].
                cmdText += string.Format("EXTERNAL NAME [{0}].[{1}].[{2}]", SqlAssemblyName, DatePartClassName, DatePartMethodName);

                log.Debug(METHODNAME, "Trying to create Clr Function: {0} ", cmdText);

                cmd.CommandText = cmdText;
                // The same command object runs all three statements.
                cmd.Parameters.Clear();
                cmd.ExecuteNonQuery();
                log.Informantion(METHODNAME, "Clr Function Successfully Created.");
            }
            catch (Exception ex)
            {
                log.Error(METHODNAME, "An error occured while trying to install Clr Assembly. Error:{0}", ex.Message);
                return false;
            }
            try
            {
                log.Debug(METHODNAME, "Trying to Grant Public on Clr Function.");

                // Names master explicitly, matching the database used by CreateSQLConnection.
                cmd.CommandText = string.Format("GRANT EXECUTE ON master.dbo.{0} TO public", SqlFunctioName);
                cmd.ExecuteNonQuery();
                log.Informantion(METHODNAME, "Clr Function Successfully Granted.");
            }
            catch (Exception ex)
            {
                log.Error(METHODNAME, "An error occured while trying to install Clr Assembly. Error:{0}", ex.Message);
                return false;
            }
            // Each step runs only if the one before it succeeded; nothing already created is
            // removed when a later step fails.
            return true;
        }

        public bool AssemblyExists(SqlConnection connection)
        {
            var cmd = connection.CreateCommand();
            var fnExist = false;
            try
            {
                cmd.CommandText = "Select name from sys.assemblies";
                SqlDataReader dr = cmd.ExecuteReader();
                // Writes every assembly name on the server to the console before the real check.
                while (dr.Read())
                {
                    var assName = string.Format("{0}", dr[0]);
                    Console.WriteLine(string.Format("{0}", dr[0]));
                }
                dr.Close();

                cmd.CommandText = string.Format("Select COUNT(name) from sys.assemblies where name = N'{0}'", SqlAssemblyName);
                // COUNT returns an int, so the cast holds; any error leaves the result false.
                fnExist = (int)cmd.ExecuteScalar() != 0;
            }
            catch
            {
            }

            return fnExist;
        }

        public bool FunctionExists(SqlConnection connection)
        {
            var cmd = connection.CreateCommand();
            var fnExist = false;
            try
            {
                // OBJECT_ID resolves in the connection's current database and yields NULL when
                // nothing matches, making the count 0.
                cmd.CommandText = string.Format("Select COUNT(object_id) from sys.objects where object_id = OBJECT_ID(N'[dbo].[{0}]')", SqlFunctioName);
                fnExist = (int)cmd.ExecuteScalar() != 0;
            }
            catch
            {
            }
            return fnExist;
        }

        /// <summary>
        /// Deletes WelveVex Assembly from Sql-Server
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public bool DropAssembly(SqlConnection connection)
        {
            var fail = false;
            // Built before the try so the log message can include the command text.
            var cmdText = string.Format("DROP ASSEMBLY [{0}]", SqlAssemblyName);
            if (!fail)
            {
                try
                {
                    var cmd = connection.CreateCommand();
                    cmd.CommandText = cmdText;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("An error occured while trying to drop assembly. Command: {0}, Error; {1} ", cmdText, ex.Message);
                }

            }
            // Success is judged by re-querying rather than by the DROP itself. If AssemblyExists
            // fails it returns false, so this also returns true.
            return !AssemblyExists(connection);
        }

        public bool IsInstalled(SqlConnection connection)
        {
            var cmd = connection.CreateCommand();
            var fnExist = false;
            try
            {
                // Uses literal names instead of SqlFunctioName and SqlAssemblyName.
                cmd.CommandText = "Select COUNT(object_id) from sys.objects where object_id = OBJECT_ID(N'[dbo].[GNDatePart]')";
                fnExist = (int)cmd.ExecuteScalar() != 0;
            }
            catch
            {
            }

            var assExist = false;
            try
            {
                cmd.CommandText = "Select COUNT(name) from sys.assemblies where name = N'WelveVex'";
                assExist = (int)cmd.ExecuteScalar() != 0;
            }
            catch
            {
            }

            // True only when both the assembly and the function were found.
            return assExist ? fnExist : false;
        }

        public void UninstallForSQLInstance(SqlConnection scon)
        {
            var cmd = scon.CreateCommand();
            // The function is dropped before the assembly because SQL Server will not drop an
            // assembly that functions still reference.
            bool fnExist = FunctionExists(scon);
            if (fnExist)
            {
                try
                {
                    cmd.CommandText = string.Format("DROP FUNCTION dbo.{0}", SqlFunctioName);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                }
            }
            bool assExist = AssemblyExists(scon);
            if (assExist)
            {
                try
                {
                    cmd.CommandText = string.Format("DROP ASSEMBLY [{0}]", SqlAssemblyName);
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Searches the MSIL folder of the .NET 4 global assembly cache for a subfolder named after
        /// the assembly.
        /// </summary>
        System.Reflection.Assembly FindAssembly(string name)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            path = Path.Combine(path, "Microsoft.NET");
            path = Path.Combine(path, "assembly");
            path = Path.Combine(path, "GAC_MSIL");
            path = Path.Combine(path, name);

            // Directory.GetFiles throws if the folder is missing; an existing but empty folder
            // reaches the check below.
            var files = new List<string>(Directory.GetFiles(path, "*.dll", SearchOption.AllDirectories));

            if (files.Count == 0)
                throw new Exception("(FindAssembly) Installed assembly not found");

            files.Sort();
            return Assembly.LoadFile(files[files.Count - 1]);
        }

        /// <summary>
        /// Gets a <see cref="IWin32Window"/> that can be used as the parent for a <see cref="Form"/>
        /// </summary>
        public class WindowWrapper : IWin32Window
        {
            /// <summary>
            /// A raw window handle, supplied by the caller and returned unchanged.
            /// </summary>
            private IntPtr _hwnd;

            /// <summary>
            /// Initializes a new instance of the <see cref="WindowWrapper"/> class.
            /// </summary>
            /// <param name="handle"></param>
            public WindowWrapper(IntPtr handle)
            {
                _hwnd = handle;
            }

            /// <summary>
            /// Gets the handle to the window represented by the object
            /// </summary>
            public IntPtr Handle
            {
                get { return _hwnd; }
            }
        }

        #region New Code For SQLCLR

        /// <summary>
        /// Installs required files and assemblies to the specifided Sql server instance.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool Install(InstallationOptions context)
        {
            var methodName = "InstallSQLClr";
            var success = false;

            // The three flags passed to GetSqlInstance select the form of the instance name; the
            // connection below uses a different combination.
            var sqlInstance = context.GetSqlInstance(true, true, false);

            var scon = this.CreateSQLConnection(context.GetSqlInstance(false, true, false));


            if (scon != null)
            {
                // Turns on CLR execution without checking it first; a failure here makes the whole
                // result false.
                success = EnableCLRExecution(scon);
                // Removes any earlier function and assembly so the CREATE statements that follow
                // do not collide.
                UninstallForSQLInstance(scon);
                success = success && InstallForSQLInstance(scon);


                // Closed here only; when scon is null there is nothing to close.
                scon.Close();
            }
            else
            {
                log.Error(methodName,"Failed to create SQLConnection. SqlInstance:{0}", context.GetSqlInstance(false, true, false));
            }
            return success;
        }

        /// <summary>
        /// Installs required files and assemblies to the specifided Sql server instance.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public bool Install(SqlConnection connection)
        {
            var methodName = "InstallSQLClr";
            var success = false;

            if (connection != null)
            {
                // Each option is changed only when its check shows it is not already in the
                // required state.
                success = IsShowAdvancedOptionsEnabled(connection) || EnableShowAdvancedOptions(connection);
                success = !IsClrStricSecutityEnabled(connection) || DisableCLRStrictSecurity(connection);
                success = IsClrEnabled(connection) || EnableCLRExecution(connection);
                UninstallForSQLInstance(connection);
                success = success && InstallForSQLInstance(connection);
                // The returned value comes from this final check that both the assembly and the
                // function now exist.
                success = AssemblyExists(connection) && FunctionExists(connection);


                // Closes the caller's connection, so it cannot be reused after Install returns.
                connection.Close();
            }
            else
            {
                log.Error(methodName, "Failed to create SQLConnection. SqlConnection is NULL.");
            }
            return success;
        }


        public void TestConnection(string sqlInstance)
        {
            SqlConnection sc = CreateSQLConnection(sqlInstance);
            if (sc == null)
                return;
            // Opens a connection and runs a trivial count to test that a query succeeds; the count
            // is discarded and nothing is returned.
            var cmd = sc.CreateCommand();
            var fnExist = default(int?);
            try
            {
                cmd.CommandText = "Select COUNT(object_id) from sys.objects ";
                fnExist = (int)cmd.ExecuteScalar();
            }
            catch
            {
            }
            finally
            {
                // Runs even when the query throws, so the connection is always closed once it was
                // opened.
                sc.Close();
            }
        }

        #endregion

        #endregion
    }
}
