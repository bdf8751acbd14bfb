using System;
using System.ServiceModel.Description;
using System.Net;

namespace DRANOZA.Alvirex.CRM2016.Translation
{
    class XrmCredentialHelper
    {
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string DomainName
        {
            get;
            set;
        }
        /// <summary>
        /// A null or blank userName leaves all three properties null. Only the first two
        /// backslash-separated segments are kept, so "a\b\c" gives domain "a" and user "b".
        /// </summary>
        public XrmCredentialHelper(string userName, string password)
        {
            if (string.IsNullOrWhiteSpace(userName) == false)
            {
                string[] userArray = userName.Split('\\');
                if (userArray.Length < 2)
                {
                    string msg = string.Format("Inalid UserName:'{0}'. User names should be in 'domain\\user' format. ", userName);
                    throw new InvalidOperationException(msg);
                }
                UserName = userArray[1];

                DomainName = userArray[0];
                Password = password;
            }
        }

        public ClientCredentials GetClientCredentials()
        {
            ClientCredentials credentials = new ClientCredentials();
            // UserName is blank only when the constructor received no user name.
            credentials.Windows.ClientCredential = string.IsNullOrWhiteSpace(UserName)
                ? CredentialCache.DefaultNetworkCredentials
                : new NetworkCredential(UserName, Password, DomainName);
            return credentials;
        }

    }
}
