/*
 * VisiteMemRow is a bindable row for one visit record, and VisiteMFDatasetLoader fills a
 * VisiteMFDataset from XML that a query returns. Each editable setter returns early on an
 * unchanged value, clears the property's errors, stores the value and raises a change notification
 * by name. Name and address setters also call the required-field check. For each month the row
 * keeps a count, a type string with a derived HasType flag, and a status. Twelve brush properties
 * mark, in red, the month of a date picked from session state. The loader stores the target
 * dataset, runs the query through a helper, parses the XML into VisiteMFOldRow objects when the
 * helper reports completion, and then calls DataLoaded.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using Telerik.Windows.Data;
using System.Windows.Media;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Setters raise notifications through OnNotify with the property name as a literal string, so
    /// renaming a property means changing its string too, or bindings stop refreshing.
    /// </summary>
    public class VisiteMemRow : Row
	{
        // Generated properties

	    private string fId;
	    /// <summary>
	    /// Unlike the other setters, id skips the equality check, ClearErrors and OnNotify, so a
	    /// change to id reaches no binding.
	    /// </summary>
	    public string id { 
	    	get { return fId; }
	    	set { fId = value; }
	    }       
	    
	    /// <summary>
	    /// Returns the instance itself, so a binding can use This as its path to reach the whole
	    /// row.
	    /// </summary>
	    public VisiteMemRow This
	    {
	        get { return this; }
	    }
        
        private string fNom;
        /// <summary>
        /// The steps run in this order: return on an equal value, clear errors, store, check,
        /// notify. RequiredFieldEmpty is given the new value together with
        /// ErrorResources.MandatoryField, so errors for Nom after a set come only from that value.
        /// An equal value, null included, returns before anything runs.
        /// </summary>
        public string Nom
        {
            get { return this.fNom; }
            set
            {
                if (fNom == value) return;
                ClearErrors("Nom");
                fNom = value;
                RequiredFieldEmpty(() => Nom, value, ErrorResources.MandatoryField);
                OnNotify("Nom");
            }
        }
        private DateTime fRenouv;
        /// <summary>
        /// This setter and the DateReconnaissance setter call no ClearErrors. They notify only
        /// their own names and not DateToCheck or the month brushes.
        /// </summary>
        public DateTime Renouv
        {
            get { return this.fRenouv; }
            set
            {
                if (fRenouv == value) return;
                fRenouv = value;
                OnNotify("Renouv");
            }
        }
        private DateTime fDateReconnaissance;
        public DateTime DateReconnaissance
        {
            get { return this.fDateReconnaissance; }
            set
            {
                if (fDateReconnaissance == value) return;
                fDateReconnaissance = value;
                OnNotify("DateReconnaissance");
            }
        }
        private int fStatut;
        /// <summary>
        /// Statut is cleared of errors on change but has no check in this class. An int has no null
        /// or empty case.
        /// </summary>
        public int Statut
        {
            get { return this.fStatut; }
            set
            {
                if (fStatut == value) return;
                ClearErrors("Statut");
                fStatut = value;
                OnNotify("Statut");
            }
        }
        
        /// <summary>
        /// The two brushes are static and read-only, so every row shares one red and one
        /// transparent instance and no getter creates a new brush.
        /// </summary>
        private static readonly SolidColorBrush RedBrush = new SolidColorBrush(Colors.Red);
        private static readonly SolidColorBrush TransparentBrush = new SolidColorBrush(Colors.Transparent);
        
        /// <summary>
        /// The value is computed on each read from a shared session row and is not stored. If
        /// BcRow.DateVisite is 0, DateReconnaissance is used. Any other value, negative ones
        /// included, selects Renouv. A DateTime never set keeps its default, which is in month 1.
        /// </summary>
        public DateTime DateToCheck 
        {
            get { return Session.SessionManager.BcRow.DateVisite == 0 ? this.DateReconnaissance : this.Renouv; }
        }

        /// <summary>
        /// Month is always 1 to 12, so exactly one of the twelve brush getters returns RedBrush for
        /// a given DateToCheck. For example, a DateToCheck in month 3 makes MarBack red and the
        /// other eleven transparent. A date never set makes JanBack red.
        /// </summary>
        public SolidColorBrush JanBack
        {
            get { return this.DateToCheck.Month == 1 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush FebBack
        {
            get { return this.DateToCheck.Month == 2 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush MarBack
        {
            get { return this.DateToCheck.Month == 3 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush AprBack
        {
            get { return this.DateToCheck.Month == 4 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush MayBack
        {
            get { return this.DateToCheck.Month == 5 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush JunBack
        {
            get { return this.DateToCheck.Month == 6 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush JulBack
        {
            get { return this.DateToCheck.Month == 7 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush AugBack
        {
            get { return this.DateToCheck.Month == 8 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush SepBack
        {
            get { return this.DateToCheck.Month == 9 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush OctBack
        {
            get { return this.DateToCheck.Month == 10? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush NovBack
        {
            get { return this.DateToCheck.Month == 11 ? RedBrush : TransparentBrush; }
        }
        public SolidColorBrush DecBack
        {
            get { return this.DateToCheck.Month == 12 ? RedBrush : TransparentBrush; }
        }


        /// <summary>
        /// Each month repeats the same three stored values: an int count (Jan), a type string
        /// (JanType) and an int status (JanStatut). The month's HasType flag is derived from the
        /// type string.
        /// </summary>
        private int fJan;
        public int Jan
        {
            get { return this.fJan; }
            set
            {
                if (fJan == value) return;
                ClearErrors("Jan");
                fJan = value;
                OnNotify("Jan");
            }
        }
        private string fJanType;
        /// <summary>
        /// The setter also raises JanHasType, because that flag has no setter of its own and would
        /// otherwise show a stale value after the type changes.
        /// </summary>
        public string JanType
        {
            get { return this.fJanType; }
            set
            {
                if (fJanType == value) return;
                ClearErrors("JanType");
                fJanType = value;
                OnNotify("JanType");
                OnNotify("JanHasType");
            }
        }
        /// <summary>
        /// This tests only against the empty string. A type left null, which is the starting value
        /// of the field, gives true. Only "" gives false.
        /// </summary>
        public bool JanHasType
        {
            get { return this.fJanType != ""; }
        }

        private int fJanStatut;
        public int JanStatut
        {
            get { return this.fJanStatut; }
            set
            {
                if (fJanStatut == value) return;
                ClearErrors("JanStatut");
                fJanStatut = value;
                OnNotify("JanStatut");
            }
        }

        // février
        private int fFeb;
        /// <summary>
        /// February follows the January pattern. FebHasType is declared before its field, which
        /// makes no difference because it reads fFebType directly.
        /// </summary>
        public int Feb
        {
            get { return this.fFeb; }
            set
            {
                if (fFeb == value) return;
                ClearErrors("Feb");
                fFeb = value;
                OnNotify("Feb");
            }
        }
        /// <summary>
        /// As with January, a null FebType counts as having a type, and only "" gives false.
        /// </summary>
        public bool FebHasType
        {
            get { return this.fFebType != ""; }
        }
        private string fFebType;
        public string FebType
        {
            get { return this.fFebType; }
            set
            {
                if (fFebType == value) return;
                ClearErrors("FebType");
                fFebType = value;
                OnNotify("FebType");
                OnNotify("FebHasType");
            }
        }

        private int fFebStatut;
        public int FebStatut
        {
            get { return this.fFebStatut; }
            set
            {
                if (fFebStatut == value) return;
                ClearErrors("FebStatut");
                fFebStatut = value;
                OnNotify("FebStatut");
            }
        }

        // mars
        private int fMar;
        /// <summary>
        /// March keeps the same count, type and status triple, and MarType raises MarHasType along
        /// with its own name.
        /// </summary>
        public int Mar
        {
            get { return this.fMar; }
            set
            {
                if (fMar == value) return;
                ClearErrors("Mar");
                fMar = value;
                OnNotify("Mar");
            }
        }
        private string fMarType;
        public string MarType
        {
            get { return this.fMarType; }
            set
            {
                if (fMarType == value) return;
                ClearErrors("MarType");
                fMarType = value;
                OnNotify("MarType");
                OnNotify("MarHasType");
            }
        }

        public bool MarHasType
        {
            get { return this.fMarType != ""; }
        }

        private int fMarStatut;
        public int MarStatut
        {
            get { return this.fMarStatut; }
            set
            {
                if (fMarStatut == value) return;
                ClearErrors("MarStatut");
                fMarStatut = value;
                OnNotify("MarStatut");
            }
        }

        /// <summary>
        /// April through December repeat this pattern unchanged. The only difference is the name
        /// string passed to ClearErrors and OnNotify.
        /// </summary>
        private int fApr;
        public int Apr
        {
            get { return this.fApr; }
            set
            {
                if (fApr == value) return;
                ClearErrors("Apr");
                fApr = value;
                OnNotify("Apr");
            }
        }

        private string fAprType;
        public string AprType
        {
            get { return this.fAprType; }
            set
            {
                if (fAprType == value) return;
                ClearErrors("AprType");
                fAprType = value;
                OnNotify("AprType");
                OnNotify("AprHasType");
            }
        }
        public bool AprHasType
        {
            get { return this.fAprType != ""; }
        }

        private int fAprStatut;
        public int AprStatut
        {
            get { return this.fAprStatut; }
            set
            {
                if (fAprStatut == value) return;
                ClearErrors("AprStatut");
                fAprStatut = value;
                OnNotify("AprStatut");
            }
        }

        private int fMay;
        public int May
        {
            get { return this.fMay; }
            set
            {
                if (fMay == value) return;
                ClearErrors("May");
                fMay = value;
                OnNotify("May");
            }
        }

        private string fMayType;
        public string MayType
        {
            get { return this.fMayType; }
            set
            {
                if (fMayType == value) return;
                ClearErrors("MayType");
                fMayType = value;
                OnNotify("MayType");
                OnNotify("MayHasType");
            }
        }

        public bool MayHasType
        {
            get { return this.fMayType != ""; }
        }

        private int fMayStatut;
        public int MayStatut
        {
            get { return this.fMayStatut; }
            set
            {
                if (fMayStatut == value) return;
                ClearErrors("MayStatut");
                fMayStatut = value;
                OnNotify("MayStatut");
            }
        }

        private int fJun;
        public int Jun
        {
            get { return this.fJun; }
            set
            {
                if (fJun == value) return;
                ClearErrors("Jun");
                fJun = value;
                OnNotify("Jun");
            }
        }
        public bool JunHasType
        {
            get { return this.fJunType != ""; }
        }

        private string fJunType;
        public string JunType
        {
            get { return this.fJunType; }
            set
            {
                if (fJunType == value) return;
                ClearErrors("JunType");
                fJunType = value;
                OnNotify("JunType");
                OnNotify("JunHasType");
            }
        }

        private int fJunStatut;
        public int JunStatut
        {
            get { return this.fJunStatut; }
            set
            {
                if (fJunStatut == value) return;
                ClearErrors("JunStatut");
                fJunStatut = value;
                OnNotify("JunStatut");
            }
        }

        private int fJul;
        public int Jul
        {
            get { return this.fJul; }
            set
            {
                if (fJul == value) return;
                ClearErrors("Jul");
                fJul = value;
                OnNotify("Jul");
            }
        }
        /// <summary>
        /// A null JulType gives true here, as in every month, because only "" counts as having no
        /// type.
        /// </summary>
        public bool JulHasType
        {
            get { return this.fJulType != ""; }
        }

        private string fJulType;
        public string JulType
        {
            get { return this.fJulType; }
            set
            {
                // This check reads the JulType getter rather than the field. The getter returns
                // fJulType, so the result is the same as in the other months.
                if (JulType == value) return;
                ClearErrors("JulType");
                fJulType = value;
                OnNotify("JulType");
                OnNotify("JulHasType");
            }
        }

        private int fJulStatut;
        public int JulStatut
        {
            get { return this.fJulStatut; }
            set
            {
                if (fJulStatut == value) return;
                ClearErrors("JulStatut");
                fJulStatut = value;
                OnNotify("JulStatut");
            }
        }

        private int fAug;
        public int Aug
        {
            get { return this.fAug; }
            set
            {
                if (fAug == value) return;
                ClearErrors("Aug");
                fAug = value;
                OnNotify("Aug");
            }
        }
        public bool AugHasType
        {
            get { return this.fAugType != ""; }
        }

        private string fAugType;
        public string AugType
        {
            get { return this.fAugType; }
            set
            {
                if (fAugType == value) return;
                ClearErrors("AugType");
                fAugType = value;
                OnNotify("AugType");
                OnNotify("AugHasType");
            }
        }

        private int fAugStatut;
        public int AugStatut
        {
            get { return this.fAugStatut; }
            set
            {
                if (fAugStatut == value) return;
                ClearErrors("AugStatut");
                fAugStatut = value;
                OnNotify("AugStatut");
            }
        }

        private int fSep;
        public int Sep
        {
            get { return this.fSep; }
            set
            {
                if (fSep == value) return;
                ClearErrors("Sep");
                fSep = value;
                OnNotify("Sep");
            }
        }
        public bool SepHasType
        {
            get { return this.fSepType != ""; }
        }

        private string fSepType;
        public string SepType
        {
            get { return this.fSepType; }
            set
            {
                if (fSepType == value) return;
                ClearErrors("SepType");
                fSepType = value;
                OnNotify("SepType");
                OnNotify("SepHasType");
            }
        }

        private int fSepStatut;
        public int SepStatut
        {
            get { return this.fSepStatut; }
            set
            {
                if (fSepStatut == value) return;
                ClearErrors("SepStatut");
                fSepStatut = value;
                OnNotify("SepStatut");
            }
        }

        private int fOct;
        public int Oct
        {
            get { return this.fOct; }
            set
            {
                if (fOct == value) return;
                ClearErrors("Oct");
                fOct = value;
                OnNotify("Oct");
            }
        }
        public bool OctHasType
        {
            get { return this.fOctType != ""; }
        }

        private string fOctType;
        public string OctType
        {
            get { return this.fOctType; }
            set
            {
                if (fOctType == value) return;
                ClearErrors("OctType");
                fOctType = value;
                OnNotify("OctType");
                OnNotify("OctHasType");
            }
        }

        private int fOctStatut;
        public int OctStatut
        {
            get { return this.fOctStatut; }
            set
            {
                if (fOctStatut == value) return;
                ClearErrors("OctStatut");
                fOctStatut = value;
                OnNotify("OctStatut");
            }
        }

        private int fNov;
        public int Nov
        {
            get { return this.fNov; }
            set
            {
                if (fNov == value) return;
                ClearErrors("Nov");
                fNov = value;
                OnNotify("Nov");
            }
        }
        public bool NovHasType
        {
            get { return this.fNovType != ""; }
        }

        private string fNovType;
        public string NovType
        {
            get { return this.fNovType; }
            set
            {
                if (fNovType == value) return;
                ClearErrors("NovType");
                fNovType = value;
                OnNotify("NovType");
                OnNotify("NovHasType");
            }
        }

        private int fNovStatut;
        public int NovStatut
        {
            get { return this.fNovStatut; }
            set
            {
                if (fNovStatut == value) return;
                ClearErrors("NovStatut");
                fNovStatut = value;
                OnNotify("NovStatut");
            }
        }

        /// <summary>
        /// December closes the month sequence. Its HasType flag, like all eleven others, is raised
        /// by the matching type setter.
        /// </summary>
        private int fDec;
        public int Dec
        {
            get { return this.fDec; }
            set
            {
                if (fDec == value) return;
                ClearErrors("Dec");
                fDec = value;
                OnNotify("Dec");
            }
        }
        public bool DecHasType
        {
            get { return this.fDecType != ""; }
        }

        private string fDecType;
        public string DecType
        {
            get { return this.fDecType; }
            set
            {
                if (fDecType == value) return;
                ClearErrors("DecType");
                fDecType = value;
                OnNotify("DecType");
                OnNotify("DecHasType");
            }
        }

        private int fDecStatut;
        public int DecStatut
        {
            get { return this.fDecStatut; }
            set
            {
                if (fDecStatut == value) return;
                ClearErrors("DecStatut");
                fDecStatut = value;
                OnNotify("DecStatut");
            }
        }


        private string fAdresse;
        /// <summary>
        /// Adresse, CodePostal and VilleDesc, like Nom, are the four setters that call
        /// RequiredFieldEmpty. They pass the property expression so that errors are recorded under
        /// the property's name.
        /// </summary>
        public string Adresse
        {
            get { return this.fAdresse; }
            set
            {
                if (fAdresse == value) return;
                ClearErrors("Adresse");
                fAdresse = value;
                RequiredFieldEmpty(() => Adresse, value, ErrorResources.MandatoryField);
                OnNotify("Adresse");
            }
        }

        /// <summary>
        /// CodePostal is held as a string, so leading zeros are kept and the required-field check
        /// sees the text exactly as it was entered.
        /// </summary>
        private string fCodePostal;
        public string CodePostal
        {
            get { return this.fCodePostal; }
            set
            {
                if (fCodePostal == value) return;
                ClearErrors("CodePostal");
                fCodePostal = value;
                RequiredFieldEmpty(() => CodePostal, value, ErrorResources.MandatoryField);
                OnNotify("CodePostal");
            }
        }

        private string fVilleDesc;
        public string VilleDesc
        {
            get { return this.fVilleDesc; }
            set
            {
                if (fVilleDesc == value) return;
                ClearErrors("VilleDesc");
                fVilleDesc = value;
                RequiredFieldEmpty(() => VilleDesc, value, ErrorResources.MandatoryField);
                OnNotify("VilleDesc");
            }
        }

        /// <summary>
        /// A public field, not a property, so it raises no notification. Each VisiteMemRow creates
        /// its own new VisiteMFDataset when constructed.
        /// </summary>
        public VisiteMFDataset Loader = new VisiteMFDataset();
	}

    /// <summary>
    /// One instance handles one load at a time. The dataset to fill is kept in a field between
    /// LoadData and the helper's completion callback.
    /// </summary>
    public class VisiteMFDatasetLoader
    {             
        
        /// <summary>
        /// Callback run after each completion handled by helper_UploadComplete. It receives the
        /// dataset, whether or not parsing succeeded. Setting it replaces any previous callback;
        /// nothing adds to it.
        /// </summary>
        private DataLoadedObjectEvent fDataLoaded;
        public DataLoadedObjectEvent DataLoaded
        {
            get { return this.fDataLoaded; }
            set { this.fDataLoaded = value; }
        }

        /// <summary>
        /// Holds only the dataset from the most recent LoadData call. A completion that arrives
        /// after a later call writes into the later dataset.
        /// </summary>
        private VisiteMFDataset fVisiteMFDataset;

        /// <summary>
        /// Builds a MySQLDataAccess helper from the session Id, the table name and the SQL, stores
        /// ds, subscribes to UploadComplete and calls Execute. An exception in any of these steps
        /// is swallowed, and in that case DataLoaded is not called from here.
        /// </summary>
        public void LoadData(VisiteMFDataset ds, string tablename, string sql)
        {
            try
            {
                SyvoRio.Helpers.MySQLDataAccess helper = new SyvoRio.Helpers.MySQLDataAccess(SyvoRio.Session.SessionManager.Id, tablename, sql);
                // ds is stored before Execute so that helper_UploadComplete has a target, even if
                // the helper completes during the Execute call.
                this.fVisiteMFDataset = ds;
                // The subscription is made before Execute. An event raised before subscribing
                // would reach no handler.
                helper.UploadComplete +=new Action<string>(helper_UploadComplete);
                helper.Execute();
            }
            catch
            {
            }
        }   

        /// <summary>
        /// Parses the XML into VisiteMFOldRow objects and assigns them to the stored dataset's
        /// Items. It then calls DataLoaded if it is set, whether or not parsing succeeded.
        /// </summary>
        private void helper_UploadComplete(string xml)
        {            
            try
            {
                // Parsing and building the rows can fail before the assignment below. Any
                // exception leaves fVisiteMFDataset.Items unchanged and still lets DataLoaded run.
                System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Parse(xml);
                // Descendants matches data elements at any depth. A document with no data elements
                // produces an empty list, which still replaces Items.
                var query = from data in xdoc.Descendants("data")
                    select new VisiteMFOldRow
                    {
                        // A string cast of a missing element gives null. Convert.ToInt32 of a null
                        // string gives 0, so a missing statut or type becomes 0. The DateTime
                        // casts on ladate throw when the element is missing or unparsable, which
                        // aborts the whole list. Date and Time are both read from the same ladate
                        // element.
                        id = (string)data.Element("id"),
                        Date = (DateTime)data.Element("ladate"),
                        Time = (DateTime)data.Element("ladate"),
                        Note = (string)data.Element("note"),
                        Type = (string)data.Element("description"),
                        Statut = Convert.ToInt32((string)data.Element("statut")),
                        TypeId = Convert.ToInt32((string)data.Element("type")),
                        Nom =  (string)data.Element("nom"),
                        Personne = (string)data.Element("personne_id"),
                        RSG = (string)data.Element("rsg_id")
                    };

                // Items receives a list built once here. A bad date or number in the XML throws
                // during that build, inside this try block.
                this.fVisiteMFDataset.Items = query.ToList();
            }
            catch
            {
            }
            // The null check skips the call when no callback is set. Because this runs after the
            // catch, a subscriber also receives the dataset when parsing failed, and it then finds
            // the old Items unchanged.
            if (this.fDataLoaded != null)
                this.fDataLoaded(this.fVisiteMFDataset);
        }
}
}
