/*
 * Defines the shared vocabulary of the data layer: callback signatures for finished loads, enums
 * whose integer values identify categories, statuses, roles and types, and small structs that pair
 * related rows. HistoType and SuiviType give the same value to each name they share, and SubType
 * and SuiviSubType agree only in part. Enums declared without values number their members by
 * position from zero. Many enums have no 0 member, so an unset field of that type holds an unnamed
 * value.
 */
using System;
using System.Collections.Generic;

namespace SyvoRio.Models.Data
{
    // --- DataLoaded ----------------------------------

    public delegate void DataLoadedEvent();
    /// <summary>
    /// Unlike the parameterless DataLoadedEvent, this signature hands the handler the Dataset that
    /// finished loading, so one handler can serve several datasets.
    /// </summary>
    public delegate void DataLoadedObjectEvent(Dataset sender);
    /// <summary>
    /// The list-based signatures pass the loaded rows straight to the handler, with one signature
    /// for each row type.
    /// </summary>
    public delegate void DataLoadedDocumentsEvent(List<DocumentRow> list);
    public delegate void DataLoadedCustomFieldEvent(List<CustomField> list);
    public delegate void DataLoadedCustomFieldDetailEvent(List<CustomFieldDetail> list);
    public delegate void DataLoadedCustomFieldValueEvent(List<CustomFieldValue> list);

    /// <summary>
    /// No explicit values are given, so Detached is 0, and an unset RowState field holds Detached.
    /// </summary>
    public enum RowState
    {
        Detached, Inserted, Deleted
    }

    /// <summary>
    /// Each member has the same value as the SuiviType member of the same name, so a cast keeps the
    /// meaning: (SuiviType)(int)HistoType.Contravention is SuiviType.Contravention, 203. No member
    /// is 0, so default(HistoType) is not None (-1).
    /// </summary>
    public enum HistoType
    {
        None = -1,
        Formation = 199,
        Reconnaissance = 210,
        Contravention = 203,
        Empechement = 202,
        AssRespCivile = 211,
        FicheAssiduite = -2,
        Reclamation = -3,
        Autres = 230
    }

    /// <summary>
    /// Values run from 0 to 27 without gaps; NonReceived, at 0, is what an unset field holds.
    /// </summary>
    public enum SuiviStatus
    {
        NonReceived = 0,
        Received = 1,
        OK = 2,
        Correction = 3,
        WaitingCorrection = 4,
        TicketSent = 5,
        Suspended = 6,
        Letter150 = 7,
        Letter120 = 8,
        Renewed = 9,
        NonOK = 10,
        InProgress = 11,
        MandatPoste = 12,
        Cheque = 13,
        Credit = 14,
        DepotBancaire = 15,
        Comptant = 16,
        ChequeCashed = 17,
        Completed = 18,
        Internet = 19,
        AFacturer = 20,
        FactureEnvoyee = 21,
        Paye = 22,
        Suspendu = 23,
        Annule = 24,
        DossierIncomplet = 25,
        Refuse = 26,
        AFournir = 27
    }

    /// <summary>
    /// Adds SuiviAdmin 200, EcheanceEntente 204, Evacuation 240 and ContratServiceSyvorio 250 to
    /// the HistoType codes; casting one of those four to HistoType gives an unnamed value.
    /// </summary>
    public enum SuiviType
    {
        None = -1,
        Formation = 199,
        SuiviAdmin = 200,
        Empechement = 202,
        Contravention = 203,
        EcheanceEntente = 204,
        Reconnaissance = 210,
        AssRespCivile = 211,
        Autres = 230,
        Evacuation = 240,
        ContratServiceSyvorio = 250,
        FicheAssiduite = -2,
        Reclamation = -3
    }

    /// <summary>
    /// Numbered from 1 and in a different order from SuiviJob, so no fixed offset converts between
    /// the two: DemandeModif is 2 in both, but Recommandation is 4 here and 1 in SuiviJob.
    /// </summary>
    public enum SuiviTemplateType
    {
        ContraventionContravention = 1,
        ContraventionDemandeModif = 2,
        ContraventionNonConformite = 3,
        ContraventionRecommandation = 4,
        ContraventionConformite = 5
    }

    /// <summary>
    /// Contravention takes 0, so an unset SuiviJob is Contravention rather than None.
    /// </summary>
    public enum SuiviJob
    {
        None = -1,
        Contravention = 0,
        Recommandation = 1,
        DemandeModif = 2,
        NonConformite = 3,
        Conformite = 4
    }

    /// <summary>
    /// No member is 0, so an unset PersonneType matches none of these names.
    /// </summary>
    public enum PersonneType
    {
        Enfant = -1,
        Parent = 1,
        Educatrice = 2,
        AdminBC = 3,
        RSGRempl = 214,
        RSGAssist = 213,
        RSGAutre = 215,
        RSGEnfant = 229,
        Urgence = -3,
        Conjoint = -4,
        Reference = -5,
        Prospect = -100,
        AutreCPE = -2
    }
    
    /// <summary>
    /// Implicit values: Information is 0 and Activity is 1.
    /// </summary>
    public enum TableType { Information, Activity }


    public enum PersonneLienType
    {
        Autre = 0,
        Parent = 1
    }


    /// <summary>
    /// Every value is negative, from -100 (None) down to -121; none is 0, so
    /// default(PersonneLienDomaine) is unnamed rather than None.
    /// </summary>
    public enum PersonneLienDomaine
    {
        None = -100,
        MereBio = -119,
        Pere = -107,
        Fille = -101,
        Fils = -102,
        Conjoint = -103,
        Mere = -106,
        Tuteur = -108,
        Tutrice = -118,
        Soeur = -109,
        Frere = -110,
        GrandMere = -111,
        GrandPere = -112,
        Tante = -113,
        BelleMere = -120,
        BeauPere = -121,
        Oncle = -114,
        Cousine = -115,
        Cousin = -116,
        Autre = -117
    }


    /// <summary>
    /// Values follow declaration order from None = 0, so inserting a member anywhere but at the end
    /// renumbers every member after it wherever these are kept as integers.
    /// </summary>
    public enum CritereRecherche
    {
        None,
        AutresRemplacements,
        Dispo,
        Fonction,
        GroupeAge,
        HeuresSemaine,
        PrefEmploye,
        PrefCPE,
        Qualifie,
        Tache,
        Urgence,
        Voiture,
        ContrainteHoraire,
        UrgenceSeulement,
        ShowRefus,
        ShowNonRejoint,
        SeulementToutRemplacement,
        ShowModeCalendrier,
        HintShowModeCalendrier
    }


    /// <summary>
    /// Mois 195 and MoisRec 217 are distinct codes, so a comparison has to name the exact member;
    /// None is -1 and no member is 0.
    /// </summary>
    public enum Frequence
    {
        None = -1,
        Annee = 194,
        Mois = 195,
        Jour = 196,
        Semaine = 197,
        Undefined = 205,
        NA = 212,
        AnneeRec = 216,
        MoisRec = 217,
        SemaineRec = 218,
        JourRec = 219,
        Heure = 220,
        Minute = 221
    }


    public enum ActivityType
    {
        None = -1,
        Activite = 29,
        Bricolage = 15,
        Repas = 16,
        Collation = 14,
        Musique = 30
    }


    /// <summary>
    /// None is 0, so an unset field means no section.
    /// </summary>
    public enum SyvorioSection
    {
        None = 0,
        /// <summary>Section Employé</summary>
        Employe = 1,
        /// <summary>Section CPE</summary>
        CPE = 2,
        /// <summary>Section Remplacement</summary>
        Remplacement = 3,
        /// <summary>Lien avec JIRA</summary>
        Jira = 4,
        /// <summary>Lien avec Module CRM</summary>
        ClientCRM = 5,
        /// <summary>Lien avec le module Facturation</summary>
        Facturation = 6
    }

    /// <summary>
    /// Propriétés identifiant des documents
    /// </summary>
    public enum CategoryDoc
    {
        /// <summary>
        /// Aucune (-1) marks no category, but no member is 0, so an unset CategoryDoc is neither
        /// Aucune nor any named category.
        /// </summary>
        Aucune = -1,
        Photo = 1,
        Fiche = 221,
        Reclamation = 222,
        Contravention = 223,
        Reconnaissance = 224,
        AssRespCivile = 225,
        Formation = 226,
        Empechement = 227,
        ServiceGarde = 228,
        Autres = 231,
        DocumentAttache = -100,
        WordFormulaire = 500,
        CertificatAssurance = -200,
        RapportVisite = -400,
        Historique = -350,
        Logo = -300,
        Signature = -250,
        AlerteReport = 600,
        Rapport_entretien_suivi_cr_ou_email = 601
    }


    /// <summary>
    /// Only three codes, none of them 0; casting any other integer still compiles and gives an
    /// unnamed status.
    /// </summary>
    public enum MFStatus
    {
        Active = 208,
        Inactive = 209,
        Archive = 220
    }


    public enum ModeClient
    {
        Client = 0,
        Prospect = 1,
        Suspect = 2
    }

    public enum AppelRechercheStatut
    {
        Accept = 0,
        Reject = 1,
        NonRejoint = 2,
        Choose = 3,
        Desistement = 4
    }

    public enum EmailActif
    {
        Aucun = 0,
        EmployeEtRsg = 1,
        Employe = 2,
        RSG = 3
    }

    public enum HorairePeriodeType
    {
        Employe = 0,
        Enfant = 1
    }

    public enum StatutEmail
    {
        New = 0,
        Read = 1,
        Archived = 2
    }

    /// <summary>
    /// Pairs a link row with a person row so both travel as one value; because it is a struct,
    /// assignment copies both fields.
    /// </summary>
    public struct MfPersonneLien
    {
        public MfPersonneLienRow Lien;
        public PersonneRow Personne;
    }

    public struct PersonneLien
    {
        public PersonneLienRow Lien;
        public PersonneRow Personne;
    }

    /// <summary>
    /// SuiviDateDetail and SuiviDatePerfectionnement wrap the same single field but are distinct
    /// types, so neither can be passed where the other is expected.
    /// </summary>
    public struct SuiviDateDetail
    {
        public SuiviDateRow SuiviDate;
    }

    public struct SuiviDatePerfectionnement
    {
        public SuiviDateRow SuiviDate;
    }


    public enum StatutRowType
    {
        StatutRemplacement = 0,
        ConfirmationEmployeRemplacement = 1,
        ConfirmationCPERemplacement = 2
    }


    public enum TypeBC
    {
        BC = 0,
        Association = 1,
        CPE = 2,
        Ecole = 3,
        CPESansEnfant = 4,
        Progarde = 5
    }


    public enum RappelFonction
    {
        Echelon = 0,
        Evaluation = 1
    }


    public enum RappelCPE
    {
        Absence = 5,
        Sondage = 9,
        Remplacement = 10
    }

    /// <summary>
    /// Value 3 is skipped: None is 4 and Report is 5.
    /// </summary>
    public enum RappelSendType
    {
        Email = 0,
        SMS = 1,
        Call = 2,
        None = 4,
        Report = 5
    }
    
    public enum CustomFieldType
    {
        cftVarchar = 0,
        cftInteger = 1,
        cftDouble = 2,
        cftDate = 3,
        cftDateTime = 4
    }

    public enum CustomFieldSubLocation
    {
        cfslPageControl = 0
    }

    public enum CustomFieldLocation
    {
        cflMF = 0,
        cflAutreSuivi = 1
    }

    /// <summary>
    /// Matches SuiviSubType from 0 to 11, but 12 is Avis here and Sondage there, and SuiviSubType
    /// also has 13 and 14, so a cast between the two keeps its meaning only up to 11.
    /// </summary>
    public enum SubType
    {
        None = 0,
        Perfectionnement = 1,
        Soutien = 2,
        Secourisme = 3,
        DevEnfantAss = 4,
        DevEnfantRsg = 5,
        Hygiene = 6,
        ProgEduc = 7,
        RoleRSG = 8,
        SanteSecuriteAlim = 9,
        DevEnfantRempl = 10,
        PresenceAbsence = 11,
        Avis = 12
    }

    public enum SuiviSubType
    {
        None = 0,
        Perfectionnement = 1,
        Soutien = 2,
        Secourisme = 3,
        DevEnfantAss = 4,
        DevEnfantRsg = 5,
        Hygiene = 6,
        ProgEduc = 7,
        RoleRSG = 8,
        SanteSecuriteAlim = 9,
        DevEnfantRempl = 10,
        PresenceAbsence = 11,
        Sondage = 12,
        Remplacement = 13,
        SMSLibre = 14
    }

    /// <summary>
    /// Values skip 18 and 31 to 33; the identifier Présence contains a non-ASCII letter.
    /// </summary>
    public enum RoleSyvorio
    {
        Admin = 1,
        Plainte = 2,
        Assurance = 3,
        Remplacement = 4,

        ModifVisite = 5,
        GestionnaireAcces = 6,
        Présence = 7,
        Photo = 8,
        JournalBord = 9,
        Allergie = 10,
        RapportVisite = 11,
        RsgRestreint = 12,
        Horaire = 13,
        ReferencePerfectionnement = 14,
        
        /// <summary>
        /// Gestion des inspection; section inspection de l'employé
        /// </summary>
        Inspection = 15,
        /// <summary>
        /// Un employé peut modifier l'horaire des autres
        /// </summary>
        HoraireTousEmploye = 16,
        ListeRappel = 17,
        GestionTemps = 19,
        GestionTempsGestionnaire = 20,
        DemandeConge = 21,
        DemandeCongeGestionnaire=22,
        DemandeRemplacement = 23,
        CumulHeure = 24,
        Dispo = 25,
        ListeRemplacement = 26,
        Accueil = 27,
        /// <summary>Module Employé</summary>
        Employe = 28,
        AccesBureau=29,
        /// <summary>
        /// Permet l'accès à la Console de Gestion et Suivi RSG (CSG)
        /// </summary>
        CSG = 30,
        FicheAssiduite = 34
    }

    /// <summary>
    /// Implicit values 0 to 4, in declaration order.
    /// </summary>
    public enum ImportLogType
    {
        Synchro,
        Acomba,
        AcombaFacture,
        AcombaFactureDetail,
        AcombaFt
    }

    /// <summary>
    /// Starts like TypeBC with BC = 0 but diverges after it: CPE is 1 here and 2 in TypeBC, so a
    /// cast between them does not keep names.
    /// </summary>
    public enum TypeClient
    {
        BC = 0,
        CPE = 1,
        Groupe = 2,
        Ecole = 3,
        GarderieSub = 4,
        GarderieNonSub = 5,
        Autres = 6
    }

    /// <summary>
    /// Starts at 1, so an unset TypePuce holds no named value.
    /// </summary>
    public enum TypePuce
    {
        Presence = 1,
        Acces = 2,
        Tableau = 3
    }
}
