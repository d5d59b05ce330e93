using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

namespace VM.Controls
{
    /// <summary>
    /// Presents content that is larger than the view.
    /// </summary>
    public class DorderixScrollViewer : ScrollViewer
    {
        #region Construction
        static DorderixScrollViewer()
        {
            // Keys the default style to this type, so the theme's style for it applies instead of
            // ScrollViewer's; without a matching theme style, the control has no template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DorderixScrollViewer), new FrameworkPropertyMetadata(typeof(DorderixScrollViewer)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DorderixScrollViewer"/> class.
        /// </summary>
        public DorderixScrollViewer()
        {
        }
        #endregion
    }
}
