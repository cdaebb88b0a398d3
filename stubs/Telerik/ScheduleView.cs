// Stand-in for the Telerik RadControls: ScheduleView appointments (IAppointment, AppointmentBase).
using System;

namespace Telerik.Windows.Controls.ScheduleView
{
    public interface IAppointment
    {
        void CopyFrom(IAppointment other);
    }

    public abstract class AppointmentBase : IAppointment
    {
        /// <summary>A new appointment of the same type (each appointment type gives its own).</summary>
        public abstract IAppointment Copy();

        public virtual void CopyFrom(IAppointment other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
        }

        /// <summary>Raises nothing: nothing here listens to an appointment's changes.</summary>
        protected void OnPropertyChanged(string propertyName)
        {
        }
    }
}
