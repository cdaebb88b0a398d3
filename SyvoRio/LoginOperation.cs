namespace SyvoRio
{
    public delegate void CompletedEvents();

    /// <summary>
    /// The state of a login, handed to the login callbacks.
    /// </summary>
    public class LoginOperation
    {
        public bool IsComplete;
        public bool LoginSuccess;
        public bool IsCanceled;
    }

    /// <summary>
    /// Codes (suivi_type) of the standard follow-ups that the session keeps at hand.
    /// </summary>
    public enum Valeurs
    {
        SUIVES_FORMATION_SECOURISME = 199,
        SUIVES_EMPECHEMENT_EXPLOITATION = 202,
        SUIVES_CONTRAVENTION = 203,
        SUIVES_RECONNAISANCE = 210,
        SUIVES_ASSURANCE_RESP_CIVILE = 211,
        SUIVES_AUTRE_OBLIGATION = 230
    }
}
