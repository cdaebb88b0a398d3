/*
 * Holds one calendar entry as a bindable object with an id, resource, subject, user name, notes,
 * and start and end times. Each property setter stores the value and then raises PropertyChanged
 * with that property's name, so any subscribed listener learns which member changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls.Navigation;
using System.ComponentModel;

namespace SyvoRio.Models.Data
{
    public class CalendrierRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with no subscribers the call
        /// does nothing. The setters pass the exact property name, which listeners use to tell the
        /// properties apart.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        private int fId;
        /// <summary>
        /// The setter notifies on every assignment, even when the new value equals the old one, so
        /// listeners can receive repeated events for an unchanged value.
        /// </summary>
        public int Id
        {
            get
            {
                return fId;
            }
            set
            {
                fId = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Id"));
            }
        }

        private int fResourceID;
        public int ResourceID
        {
            get
            {
                return fResourceID;
            }
            set
            {
                fResourceID = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ResourceID"));
            }
        }

        private string fSubject;
        public string Subject
        {
            get
            {
                return fSubject;
            }
            set
            {
                fSubject = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Subject"));
            }
        }

        private string fUserName;
        public string UserName
        {
            get
            {
                return fUserName;
            }
            set
            {
                fUserName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("UserName"));
            }
        }

        private string fNotes;
        public string Notes
        {
            get
            {
                return fNotes;
            }
            set
            {
                fNotes = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Notes"));
            }
        }

        private DateTime fStartTime;
        public DateTime StartTime
        {
            get
            {
                return fStartTime;
            }
            set
            {
                fStartTime = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StartTime"));
            }
        }

        /// <summary>
        /// EndTime is stored independently of StartTime; neither setter compares the two, so any
        /// pair of times is accepted as given.
        /// </summary>
        private DateTime fEndTime;
        public DateTime EndTime
        {
            get
            {
                return fEndTime;
            }
            set
            {
                fEndTime = value;
                OnPropertyChanged(new PropertyChangedEventArgs("EndTime"));
            }
        }
    }
}
