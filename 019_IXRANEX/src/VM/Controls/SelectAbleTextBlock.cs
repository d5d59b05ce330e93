using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VM.Controls
{
    /// <summary>
    /// Text shown like a TextBlock that the user can still select and copy: a read-only, borderless,
    /// wrapping TextBox.
    /// </summary>
    public class SelectAbleTextBlock : TextBox
    {
        public SelectAbleTextBlock()
        {
            IsReadOnly = true;
            TextWrapping = TextWrapping.Wrap;
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
            Padding = new Thickness(0);
        }
    }
}
