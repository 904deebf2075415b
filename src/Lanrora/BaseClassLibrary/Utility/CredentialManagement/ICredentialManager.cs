using System.Net;

namespace Lanrora.BaseClassLibrary.Utility.CredentialManagement
{
    /// <summary>
    /// Credential Manager is an interface class to enable writing entries into Credential Manager of Windows
    /// on .NET Core windows only
    /// Usage : CredentialManager.SaveCredentialsIntoCredMan(target,userName,password)
    /// target is the string to identify the credentials in the Credential Manager, userName is the userName to login, password is the password to login
    /// where the service that uses the credential defines the userName, password
    /// On Credential Manager Windows UI , you can view the credentails in
    /// Windows Credentials
    /// In the Credential Manager UI , target is
    /// referred to as “Internet or network address”.
    /// </summary>
    public interface ICredentialManager
    {
        /// <summary>
        /// Gets the credentials.
        /// </summary>
        /// <param name="browsercredentials">The browsercredentials.</param>
        /// <param name="browserHost">The browser host.</param>
        /// <param name="host">The host.</param>
        /// <returns></returns>
        NetworkCredential GetCredentialsFromUser(string browsercredentials, string browserHost, string host);

        /// <summary>
        /// Find methods searches the user's generic credentials using the provided filter
        /// returns null if no matching credential found
        /// or returns the array of NetworkCredential objects which has URL, userid, password for each element
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        NetworkCredential[] Find(string filter = "");

        /// <summary>
        /// SaveCredentials
        /// </summary>
        /// <param name="target">name identifying the credentials</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <returns>true if successful</returns>
        bool SaveCredentialsIntoCredMan(string target, string userName, string password);
    }
}
