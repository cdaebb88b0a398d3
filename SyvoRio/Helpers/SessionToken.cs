namespace SyvoRio.Helpers
{
    /// <summary>
    /// The token pair that every command sends to the server.
    /// </summary>
    public static class SessionToken
    {
        public static string AccessToken { get; set; }
        public static string PrivateKey { get; set; }
        public static bool NotAuthorized { get; set; }
    }

    public class NotAuthorizedException : System.Exception
    {
        public NotAuthorizedException()
            : base("401")
        {
            SessionToken.NotAuthorized = true;
        }
    }
}
