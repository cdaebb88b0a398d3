/*
 * Bindable row for an ensemble record, as filled by EnsembleDatasetLoader. Every property except
 * id stores its value and then raises PropertyChanged with the property name as a literal string,
 * so bound views refresh.
 */
using System;
using System.ComponentModel;


namespace SyvoRio.Models.Data
{
	public class EnsembleRow : INotifyPropertyChanged
	{
	    public event PropertyChangedEventHandler PropertyChanged;
		
	    /// <summary>
	    /// Raises PropertyChanged only when a handler is attached; with none, the call does
	    /// nothing.
	    /// </summary>
	    public void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, e);
		}

	    /// <summary>
	    /// id is an auto-property and raises no change notification.
	    /// </summary>
	    public string id { get; set; }

        private string fDescription;
        public string Description
        {
            get
            {
                return fDescription;
            }
            set
            {
                // Notification is raised even when the new value equals the old one, since the
                // setters do not compare values.
                fDescription = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Description"));
            }
        }

        private string fThemeDesc;
        public string ThemeDesc
        {
            get
            {
                return fThemeDesc;
            }
            set
            {
                fThemeDesc = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ThemeDesc"));
            }
        }

        private int fDays;
        public int Days
        {
            get
            {
                return fDays;
            }
            set
            {
                fDays = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Days"));
            }
        }

        private string fRessource;
        public string Ressource
        {
            get
            {
                return fRessource;
            }
            set
            {
                fRessource = value;

                OnPropertyChanged(new PropertyChangedEventArgs("Ressource"));
            }
        }

        private DateTime fStartDate;
        public DateTime StartDate
        {
            get
            {
                return fStartDate;
            }
            set
            {
                fStartDate = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StartDate"));
            }
        }

        private int fTheme;
        public int Theme
        {
            get
            {
                return fTheme;
            }
            set
            {
                fTheme = value;
                // The string passed must match the property name exactly, e.g. "Theme" here; a
                // renamed property with an unchanged string would leave bindings stale.
                OnPropertyChanged(new PropertyChangedEventArgs("Theme"));
            }
        }
	}
}
