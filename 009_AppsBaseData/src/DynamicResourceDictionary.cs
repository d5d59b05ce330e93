/*
 * Declares a ResourceDictionary subtype that adds no behaviour of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Markup;

namespace Apps.BaseData
{
    public class DynamicResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// XAML needs this public parameterless constructor to create the dictionary.
        /// </summary>
        public DynamicResourceDictionary()
        {
        }
    }
}
