/*
 * Holds one flag, ReloadAssociates, and raises PropertyChanged whenever it is set, even when the
 * new value equals the old one, so listeners hear every assignment.
 */
using System.ComponentModel;

namespace RaltaNix.Models
{
    public class AssociateChange : INotifyPropertyChanged
    {
        private bool reloadAssociates = false;

        public bool ReloadAssociates
        {
            get => reloadAssociates;
            set
            {
                reloadAssociates = value; 
                // The event argument is this exact string, so any listener that filters on the
                // property name must compare against it.
                NotifyPropertyChanged("reloadAssociates");
            }
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
