/*
 * A MenuItem subclass that looks up its own default style instead of MenuItem's.
 */
using System.Windows;
using System.Windows.Controls;

namespace VM.Controls
{
    public class DorderixMenuItem : MenuItem
    {
        static DorderixMenuItem()
        {
            // Without this override, WPF would keep applying the base MenuItem theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DorderixMenuItem), new FrameworkPropertyMetadata(typeof(DorderixMenuItem)));
        }
    }
}
