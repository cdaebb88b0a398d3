/*
 * Adds the joined person and weekday columns that LoadEmployeASync and LoadASync fetch, and a hook
 * that clears the start and end dates when the type becomes 1. Load serves as the row loader's
 * selector and reads from column 9 onward, after the nine dispo fields.
 */
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data {
	public partial class DispoRow {
		/// <summary>
		/// Called by the Type setter after the new value is stored. Debut and Fin are cleared only
		/// on a real change to 1; a change from 1 to 2 or to null leaves them alone. Clearing goes
		/// through their setters, so the row is marked dirty.
		/// </summary>
		private void OnTypeChanged(int? oldValue, int? newValue) {
			if (newValue != oldValue && newValue != null && newValue.Value == 1){
				Debut = null;
				Fin = null;
			}
		}

		/// <summary>
		/// Index 9 is the concatenated name and 10 to 16 are the weekdays from Sunday on, matching
		/// the select lists of both loaders. Missing values become "" or 0.
		/// </summary>
		private static void Load(WebReader w, DispoRow r) {
		    r.PrenomNom = w.GetString(9, "");
			r.Dimanche = w.GetInt32(10, 0);
			r.Lundi = w.GetInt32(11, 0);
			r.Mardi = w.GetInt32(12, 0);
			r.Mercredi = w.GetInt32(13, 0);
			r.Jeudi = w.GetInt32(14, 0);
			r.Vendredi = w.GetInt32(15, 0);
			r.Samedi = w.GetInt32(16, 0);
            r.IsAllDayEvent = true;
		}

		#region ADDITIONAL PROPERTIES
        public bool IsAllDayEvent { get; set; }
        /// <summary>
        /// These setters never set IsDirty, and the fields are absent from INSERT and UPDATE, so
        /// edits here alone make SaveAsync return at once.
        /// </summary>
        public string PrenomNom { get { return _current.PrenomNom; } set { if (_current.PrenomNom == value) return; _current.PrenomNom = value; OnNotify("PrenomNom"); } }
        public int Dimanche { get { return _current.Dimanche; } set { if (_current.Dimanche == value) return; _current.Dimanche = value; OnNotify("Dimanche"); } }
        public int Lundi { get { return _current.Lundi; } set { if (_current.Lundi == value) return; _current.Lundi = value; OnNotify("Lundi"); } }
        public int Mardi { get { return _current.Mardi; } set { if (_current.Mardi == value) return; _current.Mardi = value; OnNotify("Mardi"); } }
        public int Mercredi { get { return _current.Mercredi; } set { if (_current.Mercredi == value) return; _current.Mercredi = value; OnNotify("Mercredi"); } }
        public int Jeudi { get { return _current.Jeudi; } set { if (_current.Jeudi == value) return; _current.Jeudi = value; OnNotify("Jeudi"); } }
        public int Vendredi { get { return _current.Vendredi; } set { if (_current.Vendredi == value) return; _current.Vendredi = value; OnNotify("Vendredi"); } }
        public int Samedi { get { return _current.Samedi; } set { if (_current.Samedi == value) return; _current.Samedi = value; OnNotify("Samedi"); } }
		#endregion
	} // DispoRow
} // AmisGest.Models.Data
