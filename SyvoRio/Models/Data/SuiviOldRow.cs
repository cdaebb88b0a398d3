/*
 * Holds one row of data as a bindable object: each public property wraps a private field and,
 * apart from id, raises PropertyChanged through OnPropertyChanged when assigned. Descriptive
 * strings such as SuiviTypeDesc and FrequenceDesc are stored separately from the enum and numeric
 * values they sit beside and are never recomputed from them. Two read-only properties build
 * display text by putting the unit counts into those descriptions, and a static helper maps a
 * SuiviType to a label from ApplicationStrings.
 */
using System.ComponentModel;
namespace SyvoRio.Models.Data
{
    public class SuiviOldRow : INotifyPropertyChanged
    {
        #region members declaration

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when at least one handler is attached; it is public, so callers
        /// can also raise notifications for properties they change indirectly.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (null != PropertyChanged) PropertyChanged(this, e);
        }
		private string fid;
		private string fTitre;
		private string fDescription;
		private SuiviType fSuiviType;
		private string fSuiviTypeDesc;
		private int fFrequence;
		private int fSubType;
		private string fFrequenceDesc;
		private int fUnite;
		private int fFrequenceRappel;
		private string fFrequenceRappelDesc;
		private int fUniteRappel;
		private System.DateTime fDebut;
		private System.DateTime fFin;
		private bool fRSG;
		private bool fRemplacante;
		private bool fAssistante;
		private bool fBAC;
		private bool fCER;
		private bool fDEC;
		private bool fAEC;
		private int fEmailActif;

        #endregion
        #region public Properties

		/// <summary>
		/// Unlike the other setters, assigning id raises no PropertyChanged, so a bound view is not
		/// told when it changes.
		/// </summary>
		public string id
		{
			get {return fid;}
			set {fid = value;}
		}
		public string Titre
		{
			get {return fTitre;}
			set
			{
				fTitre = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Titre"));
			}
		}
		public string Description
		{
			get {return fDescription;}
			set
			{
				fDescription = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Description"));
			}
		}
		public SuiviType SuiviType
		{
			get {return fSuiviType;}
			set
			{
				fSuiviType = value;
				OnPropertyChanged(new PropertyChangedEventArgs("SuiviType"));
			}
		}
		/// <summary>
		/// Takes no part in any setter: it does not fill SuiviTypeDesc, which callers must set
		/// themselves. Autres maps to SuiviPerso, and any value outside the seven tested returns an
		/// empty string.
		/// </summary>
		static public string GetDescSuivi(SuiviType t)
		{
			if (t == SuiviType.AssRespCivile) return ApplicationStrings.AssRespCivile;
            else if (t == SuiviType.Contravention) return ApplicationStrings.Contravention;
            else if (t == SuiviType.Empechement) return ApplicationStrings.Empechement;
            else if (t == SuiviType.Formation) return ApplicationStrings.Formation;
            else if (t == SuiviType.Reconnaissance) return ApplicationStrings.Reconnaissance;
            else if (t == SuiviType.SuiviAdmin) return ApplicationStrings.SuiviAdmin;
            else if (t == SuiviType.Autres) return ApplicationStrings.SuiviPerso;
            else return "";
		}
		/// <summary>
		/// Plain stored text, independent of SuiviType; changing SuiviType leaves this value as it
		/// was.
		/// </summary>
		public string SuiviTypeDesc
		{
			get {return fSuiviTypeDesc;}
			set
			{
				fSuiviTypeDesc = value;
				OnPropertyChanged(new PropertyChangedEventArgs("SuiviTypeDesc"));
			}
		}
		public int Frequence
		{
			get { return fFrequence; }
			set
			{
				fFrequence = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Frequence"));
			}
		}
		public int SubType
		{
			get { return fSubType; }
			set
			{
				fSubType = value;
				OnPropertyChanged(new PropertyChangedEventArgs("SubType"));
			}
		}
		public string FrequenceDesc
		{
			get {return fFrequenceDesc;}
			set
			{
				fFrequenceDesc = value;
				OnPropertyChanged(new PropertyChangedEventArgs("FrequenceDesc"));
			}
		}
		/// <summary>
		/// Replaces every lowercase "x" in FrequenceDesc with the Unite number, e.g. "Aux x
		/// semaines" with Unite 2 gives "Aux 2 semaines"; exactly "N/A" is returned unchanged.
		/// FrequenceDesc must be set before this is read, because a null value passes the N/A test
		/// and Replace then throws. No event is raised for this property when Unite or
		/// FrequenceDesc change.
		/// </summary>
		public string FrequenceUniteDesc
		{
			get
			{
				if (fFrequenceDesc != "N/A")
					return fFrequenceDesc.Replace("x", fUnite.ToString());
				return fFrequenceDesc;
			}
		}
		public int Unite
		{
			get { return fUnite; }
			set
			{
				fUnite = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Unite"));
			}
		}
		public int FrequenceRappel
		{
			get { return fFrequenceRappel; }
			set
			{
				fFrequenceRappel = value;
				OnPropertyChanged(new PropertyChangedEventArgs("FrequenceRappel"));
			}
		}
		public string FrequenceRappelDesc
		{
			get {return fFrequenceRappelDesc;}
			set
			{
				fFrequenceRappelDesc = value;
				OnPropertyChanged(new PropertyChangedEventArgs("FrequenceRappelDesc"));
			}
		}
		/// <summary>
		/// Same substitution as FrequenceUniteDesc, using FrequenceRappelDesc and UniteRappel, with
		/// the same "N/A" pass-through and the same need for a non-null description.
		/// </summary>
		public string FrequenceUniteRappelDesc
		{
			get
			{
				if (fFrequenceRappelDesc != "N/A")
					return fFrequenceRappelDesc.Replace("x", fUniteRappel.ToString());
				return fFrequenceRappelDesc;
			}
		}
		public int UniteRappel
		{
			get { return fUniteRappel; }
			set
			{
				fUniteRappel = value;
				OnPropertyChanged(new PropertyChangedEventArgs("UniteRappel"));
			}
		}
		public System.DateTime Debut
		{
			get {return fDebut;}
			set
			{
				fDebut = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Debut"));
			}
		}
		public System.DateTime Fin
		{
			get {return fFin;}
			set
			{
				fFin = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Fin"));
			}
		}
		public bool RSG
		{
			get {return fRSG;}
			set
			{
				fRSG = value;
				OnPropertyChanged(new PropertyChangedEventArgs("RSG"));
			}
		}
		public bool Remplacante
		{
			get {return fRemplacante;}
			set
			{
				fRemplacante = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Remplacante"));
			}
		}
		public bool Assistante
		{
			get {return fAssistante;}
			set
			{
				fAssistante = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Assistante"));
			}
		}
		public bool BAC
		{
			get {return fBAC;}
			set
			{
				fBAC = value;
				OnPropertyChanged(new PropertyChangedEventArgs("BAC"));
			}
		}
		public bool CER
		{
			get {return fCER;}
			set
			{
				fCER = value;
				OnPropertyChanged(new PropertyChangedEventArgs("CER"));
			}
		}
		public bool DEC
		{
			get {return fDEC;}
			set
			{
				fDEC = value;
				OnPropertyChanged(new PropertyChangedEventArgs("DEC"));
			}
		}
		public bool AEC
		{
			get {return fAEC;}
			set
			{
				fAEC = value;
				OnPropertyChanged(new PropertyChangedEventArgs("AEC"));
			}
		}
		public int EmailActif
		{
			get { return fEmailActif; }
			set
			{
				// The only setter that skips unchanged values, so reassigning the same number
				// raises no PropertyChanged; every other setter notifies on each assignment.
				if (fEmailActif == value) return;
				fEmailActif = value;
				OnPropertyChanged(new PropertyChangedEventArgs("EmailActif"));
			}
		}
		/// <summary>
		/// Static fields, so these values are shared by every instance rather than stored per row.
		/// </summary>
		static public string SuiviAssiduiteA = "86c8344d-2b0a-4582-ba98-be007efaf2ed";
		static public string SuiviAssiduiteB = "16268410-e392-427a-b057-6c22b7116747";
		static public string SuiviReclamationA = "57d204a1-97e5-40e8-aa45-a3f10819319c";
		static public string SuiviReclamationB = "43ba7eea-f0c1-40b0-a3d7-28567c48f332";
        #endregion
    }
}
