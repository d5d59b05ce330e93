/*
 * Gives the ListBox-derived partial class a public parameterless constructor.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Apps.XmlUI.ParamTabControl
{
    public partial class ParamGroup: ListBox
    {
        /// <summary>
        /// Empty body, so only the base ListBox constructor runs.
        /// </summary>
        public ParamGroup() { }

    }
}
