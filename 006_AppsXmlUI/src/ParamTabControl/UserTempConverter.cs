using System;
using System.Windows;

namespace Apps.XmlUI.ParamTabControl
{
    /// <summary>
    /// Gives the templates of the parameter controls (UserTemp.xaml) by key.
    /// </summary>
    public class UserTempConverter
    {
        private static readonly Uri source = new Uri("/Apps.XmlUI;component/src/ParamTabControl/UserTemp.xaml", UriKind.Relative);

        public ResourceDictionary ResourceDictionary { get; } = new ResourceDictionary { Source = source };
    }
}
