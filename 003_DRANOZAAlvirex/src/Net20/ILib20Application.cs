/*
 * Application-level services of the Lib20 context. They run a command line, show a console form,
 * and expose the platform application services, which include registry access.
 */
using DRANOZA.Alvirex.ServiceContext;
using DRANOZA.Alvirex.Services.Platform;

namespace DRANOZA.Alvirex.Net20
{
    public interface ILib20Application : IContextApplication<ILib20Context>
    {
        void ExecuteCommandLine(string commandLine);
        IPlatformApplicationServices Platform { get; }
        void DisplayConsoleForm();
    }
}
