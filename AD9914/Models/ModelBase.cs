/*
 * Gives every model a name, a description and INotifyPropertyChanged support. Derived models call
 * NotifyPropertyChanged with a property's name after the data behind that property changes.
 */
using System.ComponentModel;

namespace AD9914.Models
{
    /// <summary>
    /// Base of every model and view model: a name, a description and property change notification.
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The description defaults to an empty string.
        /// </summary>
        protected ModelBase(string name)
            : this(name, "")
        {
        }

        protected ModelBase(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        public string Description { get; private set; }

        protected void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscribers the event is null, so raising it without this check would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
    }
}
