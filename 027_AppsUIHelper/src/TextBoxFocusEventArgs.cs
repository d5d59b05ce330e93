using System;

namespace Apps.UIHelper.Extern
{
    /// <summary>
    /// Focus change of a text box, with its text and caret position at that moment.
    /// </summary>
    public class TextBoxFocusEventArgs : EventArgs
    {
        public bool IsFocus { get; set; }

        public string Text { get; set; }

        public int SelectionStart { get; set; }
    }
}
