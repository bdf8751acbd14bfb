/*
 * Declares the Connect command as a plain data class with no logic. The Command attribute supplies
 * its name, one-line description and usage text. The three string properties hold the organization
 * name, user name and password. Each one is read and written only through its public
 * auto-property.
 */
using DRANOZA.Alvirex;
using DRANOZA.Alvirex.Attributes;

using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;

namespace DRANOZA.Alvirex.CRM2016.Messages
{
    [Command("Connect", "Connects to an crm organization", @"
Connects to a CRM Organization using the suppllied user name and password
Usage Connect [organization name] /user [user name] /pass [password]
Where 
    'organization name' is the name of the organization.
    'user name' is the user name used for connection n form of [domain]\user.
                if ommited, current credentails will be used.
    'pass' is the password.
                if ommited, current credentails will be used.
If you omit the parameters, a windows form will be displayed.
")]
    class ConnectCommand
    {
        /// <summary>
        /// Organization is the only property here marked with CommandArgument, passed true; User
        /// and Pass carry no attribute.
        /// </summary>
        [CommandArgument(true)]
        public string Organization
        {
            get;
            set;
        }

        public string User
        {
            get;
            set;
        }

        public string Pass
        {
            get;
            set;
        }
    }
}
