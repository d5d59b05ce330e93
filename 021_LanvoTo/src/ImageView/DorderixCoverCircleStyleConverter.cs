/*
 * Maps an ROITypeUIEnum value to a WPF Style from a resource dictionary that is loaded once and
 * shared by all converter instances through a static field.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace LanvoTo.ImageView
{
    public class DorderixCoverCircleStyleConverter : IValueConverter
    {
        /// <summary>
        /// Static, so the dictionary loads on first property access and every instance reuses it.
        /// </summary>
        private static ResourceDictionary _ResourceDictionary = null;

        public ResourceDictionary ResourceDictionary
        {
            get
            {
                if (_ResourceDictionary == null)
                {
                    Uri iconUri = new Uri("/VM.PcUI;component/ImageView/ROIDictionary.xaml", UriKind.Relative);
                    _ResourceDictionary = (ResourceDictionary)Application.LoadComponent(iconUri);
                }

                return _ResourceDictionary;
            }
        }

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (null == ResourceDictionary)
                return null;

            // Unboxing throws if value is null or not a ROITypeUIEnum; Level and Cover get their
            // own styles, and every other value falls back to TransparentPath.
            ROITypeUIEnum style = (ROITypeUIEnum)value;
            if (style == ROITypeUIEnum.Level)
                return ResourceDictionary["LevelPath"] as Style;
            else if (style == ROITypeUIEnum.Cover)
                return ResourceDictionary["CoverPath"] as Style;
            else
                return ResourceDictionary["TransparentPath"] as Style;
        }

        //用于数据返回的，这个暂时不需要
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion runs one way only, so bindings must not push values back.
            throw new NotSupportedException();
        }
    }
}
