// Stand-in for BestHTTP.Authentication.Credentials: user name and password for an authentication type.
namespace BestHTTP.Authentication
{
    public sealed class Credentials
    {
        public AuthenticationTypes Type { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            Type = type;
            UserName = userName;
            Password = password;
        }
    }
}
