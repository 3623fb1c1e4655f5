using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Models;

namespace Graph.API
{
    /// <summary>The users of a Microsoft 365 tenant, through its Graph client.</summary>
    public class Users
    {
        private readonly GraphServiceClient graphClient;

        public Users(GraphServiceClient graphClient)
        {
            this.graphClient = graphClient;
        }

        /// <summary>Sets a user's password (the user by object id), and whether he must change it at his next sign-in.</summary>
        public async Task SetPasswordAsync(string objectID, string password, bool forceChangePasswordNextSignIn)
        {
            await graphClient.Users[objectID].PatchAsync(new User
            {
                PasswordProfile = new PasswordProfile { Password = password, ForceChangePasswordNextSignIn = forceChangePasswordNextSignIn }
            });
        }
    }
}
