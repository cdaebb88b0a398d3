namespace SyvoRio.Personnalisation.Prendrerendezvous.ListeDemandes
{
    /// <summary>
    /// The list of requests (support tickets); its statuses are the Jira status codes.
    /// </summary>
    public class ListeDemandes
    {
        public enum StatutDemande
        {
            Nouvelle = 1,
            EnCours = 3,
            Ouvert = 4,
            Resolu = 5,
            Ferme = 6,
            Analyse = 10000,
            Accepte = 10001
        }
    }
}
