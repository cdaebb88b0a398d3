/*
 * Loads planning rows from a database query into a PlanificationDataset and then notifies a
 * listener. LoadData stores the target dataset, subscribes to the helper's UploadComplete and
 * calls Execute. The completion handler parses the returned XML, maps each "data" element to a
 * PlanificationRow and replaces the dataset's Items. The target is held in one field shared by
 * LoadData and the handler, so a second LoadData call before the first completes changes where the
 * earlier result is written.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Linq;
using SyvoRio.Helpers;
using Telerik.Windows.Controls.ScheduleView;

namespace SyvoRio.Models.Data
{
    public class PlanificationDatasetLoader
    {
        /// <summary>
        /// A single callback rather than an event list: assigning DataLoaded replaces any earlier
        /// handler, and it may stay null.
        /// </summary>
        private DataLoadedEvent fDataLoaded;
        public DataLoadedEvent DataLoaded
        {
            get { return fDataLoaded; }
            set { fDataLoaded = value; }
        }

        PlanificationDataset fPlanificationDataset;

        public void LoadData(PlanificationDataset ds, string tablename, string sql)
        {
            try
            {
                MySQLDataAccess helper = new MySQLDataAccess (Session.SessionManager.Id, tablename, sql);
                // Set before subscribing and calling Execute, because the handler reads this field
                // and would find it unset if completion came back during Execute.
                fPlanificationDataset = ds;
                helper.UploadComplete += helper_UploadComplete;
                helper.Execute();
            }
            catch { }
        }

        /// <summary>
        /// Reads the first four characters as the year, the next two as the month and the next two
        /// as the day, so time is midnight and characters past the eighth are ignored; shorter
        /// strings or non-digits throw.
        /// </summary>
        private System.DateTime ConvertStringToDate(string date)
        {
            System.DateTime rdate = new System.DateTime(System.Convert.ToInt32(date.Substring(0, 4)),
                                                        System.Convert.ToInt32(date.Substring(4, 2)),
                                                        System.Convert.ToInt32(date.Substring(6, 2)));
            return rdate;
        }

        void helper_UploadComplete(string xml)
        {
            try
            {
                XDocument xDoc = XDocument.Parse(xml);
                // The query is lazy: rows are built, and bad values throw, when it is
                // materialized below, inside this try block.
                IEnumerable<PlanificationRow> result = from data in xDoc.Descendants("data")
                                                          select new PlanificationRow
                                                          {
                                                              // A missing element gives null for string casts, but
                                                              // a missing hour throws on the int cast and a
                                                              // missing day or activite_id throws, so Items stays
                                                              // unchanged.
                                                              id = (string) data.Element("id"),
                                                              Day = ConvertStringToDate((string) data.Element("day")),
                                                              Hour = (int) data.Element("hour"),
                                                              Personne = (string) data.Element("personne_id"),
                                                              Activite = ((string) data.Element("activite_id")).Trim()
                                                          };
                // Replaces the whole list rather than appending to it.
                fPlanificationDataset.Items = result.ToList();
            }
            catch { }
            // Also runs after a caught exception, so a listener cannot assume Items was refreshed.
            if (fDataLoaded != null) fDataLoaded.Invoke();
        }
    }

    public class PlanificationRow : AppointmentBase
    {
        private string fId;
        public string id
        {
            get { return fId; }
            set { fId = value; }
        }
        /// <summary>
        /// The new row is filled only through CopyFrom, so id, Day and Hour keep their defaults in
        /// the copy.
        /// </summary>
        public override IAppointment Copy()
        {
            IAppointment appointment = new PlanificationRow();
            appointment.CopyFrom(this);
            return appointment;
        }

        public override void CopyFrom(IAppointment other)
        {
            base.CopyFrom(other);
            // Base properties are copied from any appointment; Activite and Personne only when the
            // source is a PlanificationRow.
            PlanificationRow o = other as PlanificationRow;
            if (o != null) 
            {
                this.Activite = o.Activite;
                this.Personne = o.Personne;
            }
        }

        string fActivite;
        public string Activite
        {
            get
            {
                return fActivite;
            }
            set
            {
                fActivite = value;
                // Each setter passes its property name to OnPropertyChanged so bound listeners see
                // the change.
                this.OnPropertyChanged("Activite");
            }
        }

        string fPersonne;
        public string Personne
        {
            get
            {
                return fPersonne;
            }
            set
            {
                fPersonne = value;
                this.OnPropertyChanged("Personne");
            }
        }

        System.DateTime fDay;
        public System.DateTime Day
        {
            get
            {
                return fDay;
            }
            set
            {
                fDay = value;
                this.OnPropertyChanged("Day");
            }
        }

        int fHour;
        public int Hour
        {
            get
            {
                return fHour;
            }
            set
            {
                fHour = value;
                this.OnPropertyChanged("Hour");
            }
        }
    }
}
