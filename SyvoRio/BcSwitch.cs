namespace SyvoRio
{
    /// <summary>
    /// Enum permettant de spécifier les listes qui sont sauvgardées avec LocalStorage
    /// </summary>
    public enum SyvorioPersistent
    {
        /// <summary>
        /// Each member names a list whose state is persisted in isolated storage, so renaming a
        /// member leaves previously saved entries behind.
        /// </summary>
        HorairePeriode
    }

    /// <summary>
    /// Enum permettant de spécifier les grids qui sont sauvgardées avec LocalStorage
    /// </summary>
    public enum SyvorioGrid
    {
        /// <summary>Grid Educatrice</summary>
        Educatrice,
        /// <summary>Grid InstallationGroupe</summary>
        InstallationGroupe,
        /// <summary>Grid Horaire</summary>
        Horaire,
        /// <summary>Grid Dispo</summary>
        Dispo,
        /// <summary>Grid Assurance</summary>
        Assurance,
        /// <summary>Grid Remplacement</summary>
        Remplacement,
        /// <summary>Grid Email</summary>
        Email,
        /// <summary>Grid MF</summary>
        Mf,
        /// <summary>Grid Groupe</summary>
        Groupe,
        /// <summary>Grid ContratServiceSyvorio</summary>
        ContratServiceSyvorio,
        /// <summary>Grid Evacuation</summary>
        Evacuation,
        /// <summary>Grid Enfant</summary>
        Enfant,
        /// <summary>Grid Personnes</summary>
        Personnes,
        /// <summary>
        /// Members are numbered implicitly, so if a value is persisted, new grids must be added at
        /// the end to keep existing layouts matched.
        /// </summary>
        Facture,
        HoraireEnfant
    }

    /// <summary>
    /// Feature switches stored as plain fields; a default instance has every feature turned off.
    /// </summary>
    public struct BcSwitch
    {
        /// <summary>Permet la fonction Liste de rappel basée sur calendrier.</summary>
        public bool ListeRappelCalendrier;
        /// <summary>Permet de modifier un horaire absence même dans le passé.</summary>
        public bool ModifHoraireAbsAvance;
        /// <summary>Système de contact.</summary>
        public bool ModifContact;
        /// <summary>Ancien système de contact.</summary>
        public bool OldContactSystem;
        /// <summary>Permet de modifier la liste des enfants et services tout en permettant à la CPE de ne pas refléter le changement.</summary>
        public bool ModifContrat;
        /// <summary>Permet de modifier la liste des contrats de services une fois inscrit.</summary>
        public bool ModifEnfant;
        /// <summary>Fonctionnalité pour gestion des pertes de poste pour cause de vacances.</summary>
        public bool CopieHoraireException;
        /// <summary>Permet d'avoir des Ententes de services au service 22 10 13</summary>
        public bool EntenteServiceMultiple;
        /// <summary>Permet de scanner une puce temporaire au lieu de sélectionner un dossier.</summary>
        public bool ScanPuceDossier;
        /// <summary>Permet à une même puce de fonctionner pour plusieurs enfant.</summary>
        public bool PuceMultipleEnfant;
    }
}
