using DRANOZA.Alvirex;
using DRANOZA.Alvirex.CommandParser;
using Xunit;

namespace DRANOZA.Parnian.Tests.Crm
{
    /// <summary>How a typed line reaches (or does not reach) the CRM module's handlers.</summary>
    [Collection("Crm")]
    public class CrmDispatchTests
    {
        [Fact]
        public void AnUnknownCommandIsRefused()
        {
            Assert.Contains("Unknown command 'FROBNICATE'", CrmProgram.Execute("Frobnicate testorg"));
        }

        [Fact]
        public void ADisabledCommandIsNotHandled()
        {
            CrmProgram.Execute("help");
            var status = GlobalContext.GetService<ICommandParser>().GetCommand("Status");
            status.Disabled = true;
            try { Assert.Contains("The command 'Status' is disabled.", CrmProgram.Execute("Status")); }
            finally { status.Disabled = false; }
        }

        [Fact]
        public void AMissingOperationListsTheOperationsAndAnUnknownOneIsNamed()
        {
            Assert.Contains("Valid operations:", CrmProgram.Execute("Verify"));
            Assert.Contains("Operation Not Found: Frobnicate", CrmProgram.Execute("Commit Frobnicate"));
        }
    }
}
