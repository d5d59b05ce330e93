using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace VM.Controls
{
    /// <summary>
    /// Base of the product's windows. It calls OnLoaded once the window is loaded, raises
    /// PropertyChanged for the bindings of derived windows, and keeps the open windows so that a
    /// closing window can bring LastWindow back to the front.
    /// </summary>
    public class BaseWindow : Window, INotifyPropertyChanged
    {
        private static readonly List<BaseWindow> openWindows = new List<BaseWindow>();

        public static readonly DependencyProperty MinButtonVisibilityProperty = DependencyProperty.Register("MinButtonVisibility", typeof(Visibility), typeof(BaseWindow), new PropertyMetadata(Visibility.Visible));

        public BaseWindow()
        {
            Loaded += (s, e) =>
            {
                lock (openWindows)
                {
                    if (!openWindows.Contains(this))
                    {
                        openWindows.Add(this);
                    }
                }
                OnLoaded();
            };
        }

        /// <summary>
        /// The most recently loaded BaseWindow that is still open (a window leaves the list once its
        /// closing is not cancelled); null when there is none.
        /// </summary>
        public static BaseWindow LastWindow
        {
            get
            {
                lock (openWindows)
                {
                    return openWindows.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// Visibility of the minimise button, for a window template that shows one.
        /// </summary>
        public Visibility MinButtonVisibility
        {
            get { return (Visibility)GetValue(MinButtonVisibilityProperty); }
            set { SetValue(MinButtonVisibilityProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called when the window has been loaded, after layout.
        /// </summary>
        protected virtual void OnLoaded()
        {
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                lock (openWindows)
                {
                    openWindows.Remove(this);
                }
            }
        }

        public new virtual void Close()
        {
            base.Close();
        }
    }
}
