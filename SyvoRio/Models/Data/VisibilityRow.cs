/*
 * Bindable pairing of an id with a Description, where only Description raises PropertyChanged when
 * assigned.
 */
using System.ComponentModel;
namespace SyvoRio.Models.Data
{
    public class VisibilityRow : INotifyPropertyChanged
    {
        #region members declaration

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (null != PropertyChanged) PropertyChanged(this, e);
        }
        private string fid;
        private string fDescription;

        #endregion
        #region public Properties

        /// <summary>
        /// Plain field wrapper: assigning id sends no change notification to bound views.
        /// </summary>
        public string id
        {
            get { return this.fid; }
            set { this.fid = value; }
        }

        public string Description
        {
            get { return fDescription; }
            set
            {
                fDescription = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Description"));
            }
        }
        #endregion
    }
}
