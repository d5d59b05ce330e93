/*
 * Holds one option's fixed name and a visibility flag, and notifies PropertyChanged subscribers
 * only when that flag actually changes value.
 */
using System.ComponentModel;

namespace Apps.XmlParser.ParamTab
{
    public class OptionUnit : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the constructor; strOptionName exposes it read-only, so it never raises a
        /// change event.
        /// </summary>
        private string optionName = string.Empty;

        public string strOptionName
        {
            get { return optionName; }
        }

        private bool isVisible = false;

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChangedEvent(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public bool bIsVisible
        {
            get { return isVisible; }
            set
            {
                // Assigning the current value again raises no event.
                if(isVisible != value)
                {
                    isVisible = value;
                    RaisePropertyChangedEvent("bIsVisible");
                }
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so construction raises no PropertyChanged.
        /// </summary>
        public OptionUnit(string optionName, bool isVisible)
        {
            this.optionName = optionName;
            this.isVisible = isVisible;
        }
    }
}
