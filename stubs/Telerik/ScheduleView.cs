// Stand-in for the Telerik RadControls: ScheduleView appointments (IAppointment, AppointmentBase).
using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.ScheduleView
{
    public interface IAppointment
    {
        DateTime Start { get; set; }
        DateTime End { get; set; }
        string Subject { get; set; }
        void CopyFrom(IAppointment other);
    }

    public abstract class AppointmentBase : IAppointment, INotifyPropertyChanged
    {
        private DateTime start;
        private DateTime end;
        private string subject;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Start
        {
            get { return start; }
            set { start = value; OnPropertyChanged("Start"); }
        }

        public DateTime End
        {
            get { return end; }
            set { end = value; OnPropertyChanged("End"); }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value; OnPropertyChanged("Subject"); }
        }

        /// <summary>A new appointment of the same type, filled by CopyFrom(this).</summary>
        public virtual IAppointment Copy()
        {
            IAppointment copy = (IAppointment)Activator.CreateInstance(GetType());
            copy.CopyFrom(this);
            return copy;
        }

        public virtual void CopyFrom(IAppointment other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            Start = other.Start;
            End = other.End;
            Subject = other.Subject;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
