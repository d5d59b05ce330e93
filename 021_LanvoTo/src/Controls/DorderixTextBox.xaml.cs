/*
 * A TextBox in which pressing Return moves keyboard focus to the next control and marks the key as
 * handled. The base preview logic runs first.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace LanvoTo.Controls
{
    public class DorderixTextBox : TextBox
    {
        public DorderixTextBox()
        {

        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Return)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }
    }
}
