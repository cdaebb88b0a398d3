/*
 * Holds one row of day, activity, ensemble and time values, and announces changes to Day,
 * Activite, Ensemble and Time through INotifyPropertyChanged so that bound listeners can refresh.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SyvoRio.Models.Data
{
	public class EnsembleDetailRow : INotifyPropertyChanged
    {
        private int fDay;
        private string fActivite;
        private string fEnsemble;
        private int fTime;
        private int fId;

        public int id
        {
            get { return fId; }
            // This setter raises no change notification, so listeners are not told when id
            // changes.
            set { fId = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscribers the event is null, and calling it would throw a
            // NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }


		public int Day
        {
            get { return fDay; } 
            set { 
				fDay = value; 
				// Listeners match on this string, so it must stay equal to the property name. The
				// event fires on every set, even when the value is unchanged.
				this.OnPropertyChanged(new PropertyChangedEventArgs("Day")); 
			}
        }

		public string Activite
        {
            get { return fActivite; } 
            set { 
				fActivite = value; 
				this.OnPropertyChanged(new PropertyChangedEventArgs("Activite")); 
			}
        }

		public string Ensemble
        {
            get { return fEnsemble; } 
            set { 
				fEnsemble = value; 
				this.OnPropertyChanged(new PropertyChangedEventArgs("Ensemble")); 
			}
        }

		public int Time
        {
            get { return fTime; } 
            set { 
				fTime = value; 
				this.OnPropertyChanged(new PropertyChangedEventArgs("Time")); 
			}
        }

	}
}
