/*
 * Exposes named texts from the assembly's embedded string resources as static read-only
 * properties. Each property calls ResourceManager.GetString with its own fixed key and the shared
 * resourceCulture field. The ResourceManager getter builds the lookup object on first use, so no
 * set-up call is needed before reading any text. Texts are looked up again on every read rather
 * than kept here, and a key that the resources lack yields null.
 */
namespace SyvoRio {
    using System;
    
    
    public partial class ApplicationStrings {
        
        /// <summary>
        /// Shared by every property. It stays null until the ResourceManager getter first runs, and
        /// after that the same instance serves all later lookups.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Passed as the culture to every lookup. While it is null, GetString uses the current
        /// thread's UI culture. When that culture lacks a key, the lookup falls back toward the
        /// neutral resources.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Only the first read builds the manager, because later reads find the reference
                // already set. It searches the assembly that contains this class under the base
                // name given below.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's full name. If no resource
                    // set is found under it for the neutral culture, GetString throws
                    // MissingManifestResourceException instead of returning null.
                    resourceMan = new global::System.Resources.ResourceManager("SolsaRia.Resources.ApplicationStrings", typeof(ApplicationStrings).Assembly);
                }
                // Every property getter passes through here, so whichever text is read first
                // triggers the creation.
                return resourceMan;
            }
        }
        
        /// <summary>
        /// This is the pattern for every property below. The key string is written separately from
        /// the property name, so renaming the property leaves the lookup key unchanged, and
        /// changing a key needs the same change in the resources.
        /// </summary>
        public static string AbsentJournee {
            get {
                // With resourceCulture null, the text is resolved for the UI culture current at
                // the moment of the call, so a later culture change takes effect on the next read.
                return ResourceManager.GetString("AbsentJournee", resourceCulture);
            }
        }
        
        public static string Accepter {
            get {
                return ResourceManager.GetString("Accepter", resourceCulture);
            }
        }
        
        public static string Acces {
            get {
                return ResourceManager.GetString("Acces", resourceCulture);
            }
        }
        
        public static string AddressLabel {
            get {
                return ResourceManager.GetString("AddressLabel", resourceCulture);
            }
        }
        
        public static string Affectation {
            get {
                return ResourceManager.GetString("Affectation", resourceCulture);
            }
        }
        
        public static string Annule {
            get {
                return ResourceManager.GetString("Annule", resourceCulture);
            }
        }
        
        public static string AssRespCivile {
            get {
                return ResourceManager.GetString("AssRespCivile", resourceCulture);
            }
        }
        
        public static string Attente {
            get {
                return ResourceManager.GetString("Attente", resourceCulture);
            }
        }
        
        public static string City {
            get {
                return ResourceManager.GetString("City", resourceCulture);
            }
        }
        
        public static string Contravention {
            get {
                return ResourceManager.GetString("Contravention", resourceCulture);
            }
        }
        
        public static string DateFinPeriodeDelete {
            get {
                return ResourceManager.GetString("DateFinPeriodeDelete", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delay120, Delay150 and Delay30 are three separate keys. The digits are only part of the
        /// key text, and nothing here reads them as numbers.
        /// </summary>
        public static string Delay120 {
            get {
                return ResourceManager.GetString("Delay120", resourceCulture);
            }
        }
        
        public static string Delay150 {
            get {
                return ResourceManager.GetString("Delay150", resourceCulture);
            }
        }
        
        public static string Delay30 {
            get {
                return ResourceManager.GetString("Delay30", resourceCulture);
            }
        }
        
        public static string Denonciation {
            get {
                return ResourceManager.GetString("Denonciation", resourceCulture);
            }
        }
        
        public static string Depart {
            get {
                return ResourceManager.GetString("Depart", resourceCulture);
            }
        }
        
        public static string Desistement {
            get {
                return ResourceManager.GetString("Desistement", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key equals element 0 of the day-name array in Extensions, which GetDay returns for
        /// 0, 7 or -7. A name obtained from GetDay can therefore be passed to
        /// ResourceManager.GetString to fetch this text.
        /// </summary>
        public static string Dimanche {
            get {
                return ResourceManager.GetString("Dimanche", resourceCulture);
            }
        }
        
        public static string Direct {
            get {
                return ResourceManager.GetString("Direct", resourceCulture);
            }
        }
        
        public static string DisplayLabel {
            get {
                return ResourceManager.GetString("DisplayLabel", resourceCulture);
            }
        }
        
        public static string Field {
            get {
                return ResourceManager.GetString("Field", resourceCulture);
            }
        }
        
        public static string Formation {
            get {
                return ResourceManager.GetString("Formation", resourceCulture);
            }
        }
        
        public static string HoraireLie {
            get {
                return ResourceManager.GetString("HoraireLie", resourceCulture);
            }
        }
        
        public static string InvalidDate {
            get {
                return ResourceManager.GetString("InvalidDate", resourceCulture);
            }
        }
        
        /// <summary>
        /// Element 4 of the Extensions day array, so GetDay(4) and GetDay(11) give this key.
        /// </summary>
        public static string Jeudi {
            get {
                return ResourceManager.GetString("Jeudi", resourceCulture);
            }
        }
        
        public static string JiraAnalysis {
            get {
                return ResourceManager.GetString("JiraAnalysis", resourceCulture);
            }
        }
        
        public static string JiraClosed {
            get {
                return ResourceManager.GetString("JiraClosed", resourceCulture);
            }
        }
        
        public static string JiraInProgress {
            get {
                return ResourceManager.GetString("JiraInProgress", resourceCulture);
            }
        }
        
        public static string JiraOpen {
            get {
                return ResourceManager.GetString("JiraOpen", resourceCulture);
            }
        }
        
        public static string JiraResolved {
            get {
                return ResourceManager.GetString("JiraResolved", resourceCulture);
            }
        }
        
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        public static string Lu {
            get {
                return ResourceManager.GetString("Lu", resourceCulture);
            }
        }
        
        /// <summary>
        /// Element 1 of the Extensions day array, so GetDay(1) and GetDay(8) give this key.
        /// </summary>
        public static string Lundi {
            get {
                return ResourceManager.GetString("Lundi", resourceCulture);
            }
        }
        
        /// <summary>
        /// Element 2 of that array, returned by GetDay(2) and GetDay(-5).
        /// </summary>
        public static string Mardi {
            get {
                return ResourceManager.GetString("Mardi", resourceCulture);
            }
        }
        
        public static string Massif {
            get {
                return ResourceManager.GetString("Massif", resourceCulture);
            }
        }
        
        /// <summary>
        /// Element 3 of that array, returned by GetDay(3).
        /// </summary>
        public static string Mercredi {
            get {
                return ResourceManager.GetString("Mercredi", resourceCulture);
            }
        }
        
        public static string Nonrejoint {
            get {
                return ResourceManager.GetString("Nonrejoint", resourceCulture);
            }
        }
        
        public static string Nouveau {
            get {
                return ResourceManager.GetString("Nouveau", resourceCulture);
            }
        }
        
        public static string PeriodeDebutMustDelete {
            get {
                return ResourceManager.GetString("PeriodeDebutMustDelete", resourceCulture);
            }
        }
        
        public static string Plainte {
            get {
                return ResourceManager.GetString("Plainte", resourceCulture);
            }
        }
        
        public static string PostalCode {
            get {
                return ResourceManager.GetString("PostalCode", resourceCulture);
            }
        }
        
        public static string PresenceOriginale {
            get {
                return ResourceManager.GetString("PresenceOriginale", resourceCulture);
            }
        }
        
        public static string Present {
            get {
                return ResourceManager.GetString("Present", resourceCulture);
            }
        }
        
        public static string Rappel {
            get {
                return ResourceManager.GetString("Rappel", resourceCulture);
            }
        }
        
        public static string RappelDepasse {
            get {
                return ResourceManager.GetString("RappelDepasse", resourceCulture);
            }
        }
        
        public static string Reconnaissance {
            get {
                return ResourceManager.GetString("Reconnaissance", resourceCulture);
            }
        }
        
        public static string Reconnu {
            get {
                return ResourceManager.GetString("Reconnu", resourceCulture);
            }
        }
        
        /// <summary>
        /// Key lookups are case-sensitive unless ResourceManager.IgnoreCase is set. Refuse and
        /// Refuser are two separate entries that can hold different texts.
        /// </summary>
        public static string Refuse {
            get {
                return ResourceManager.GetString("Refuse", resourceCulture);
            }
        }
        
        public static string Refuser {
            get {
                return ResourceManager.GetString("Refuser", resourceCulture);
            }
        }
        
        public static string Regle {
            get {
                return ResourceManager.GetString("Regle", resourceCulture);
            }
        }
        
        /// <summary>
        /// RemplacementDe and RemplacementPar read two different keys. Swapping the key strings
        /// would swap the displayed texts with no compile error.
        /// </summary>
        public static string RemplacementDe {
            get {
                return ResourceManager.GetString("RemplacementDe", resourceCulture);
            }
        }
        
        public static string RemplacementPar {
            get {
                return ResourceManager.GetString("RemplacementPar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Element 6, the last one in the Extensions day array. GetDay(6) and GetDay(-1) both give
        /// this key, because GetDay wraps negative numbers into the range 0 to 6.
        /// </summary>
        public static string Samedi {
            get {
                return ResourceManager.GetString("Samedi", resourceCulture);
            }
        }
        
        public static string SectionLabel {
            get {
                return ResourceManager.GetString("SectionLabel", resourceCulture);
            }
        }
        
        public static string Simple {
            get {
                return ResourceManager.GetString("Simple", resourceCulture);
            }
        }
        
        public static string SubLocation {
            get {
                return ResourceManager.GetString("SubLocation", resourceCulture);
            }
        }
        
        public static string SuiviAdmin {
            get {
                return ResourceManager.GetString("SuiviAdmin", resourceCulture);
            }
        }
        
        public static string SuiviPerso {
            get {
                return ResourceManager.GetString("SuiviPerso", resourceCulture);
            }
        }
        
        public static string Tableau {
            get {
                return ResourceManager.GetString("Tableau", resourceCulture);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        /// <summary>
        /// Inside this class the simple name Type now refers to this string property. Code added
        /// here that needs System.Type must write that name in full; typeof is unaffected.
        /// </summary>
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        /// Element 5 of the Extensions day array, so GetDay(5) gives this key.
        /// </summary>
        public static string Vendredi {
            get {
                return ResourceManager.GetString("Vendredi", resourceCulture);
            }
        }
    }
}
