/*
 * A borderless, maximised window with no taskbar entry that shows one element at a time in its
 * grid and closes on Esc.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvoTo.Common
{
    /// <summary>
    /// Maximised window that shows one element (the image view) full screen; Esc closes it.
    /// </summary>
    public class FullScreen : Window
    {
        private readonly Grid host = new Grid();

        public FullScreen()
        {
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            ShowInTaskbar = false;
            Content = host;
            KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                    Close();
            };
        }

        public void SetChild(UIElement child)
        {
            // Clearing first keeps at most one child; the element must not still sit in another
            // panel, or Add throws.
            host.Children.Clear();
            host.Children.Add(child);
        }

        public void RemoveChild()
        {
            host.Children.Clear();
        }
    }
}
