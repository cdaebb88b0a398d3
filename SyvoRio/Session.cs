namespace SyvoRio
{
    /// <summary>
    /// Holds the session of the running application; the App sets it at start.
    /// </summary>
    public static class Session
    {
        public static SessionManager SessionManager;
    }
}
