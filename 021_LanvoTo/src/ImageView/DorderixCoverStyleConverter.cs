/*
 * Maps an ROITypeUIEnum binding value to a Style looked up by key in a XAML resource dictionary,
 * which is loaded on first use and cached in a static field shared by every converter instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LanvoTo.ImageView
{
    public class DorderixCoverStyleConverter : IValueConverter
    {
        /// <summary>
        /// Static, so the dictionary is loaded once and reused by all instances.
        /// </summary>
        private static ResourceDictionary _ResourceDictionary;
        public ResourceDictionary ResourceDictionary
        {
            get
            {
                if (_ResourceDictionary == null)
                {
                    var resUri = new Uri("/VM.PcUI;component/ImageView/ROIDictionary.xaml", UriKind.Relative);
                    _ResourceDictionary = (ResourceDictionary)Application.LoadComponent(resUri);
                }

                return _ResourceDictionary;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ResourceDictionary == null)
            {
                return null;
            }

            // Unboxing cast: a null value or a value of another type throws here.
            ROITypeUIEnum roiUIType = (ROITypeUIEnum)value;

            if (roiUIType == ROITypeUIEnum.Level)
            {
                return ResourceDictionary["LevelGrid"] as Style;
            }
            else if (roiUIType == ROITypeUIEnum.Cover)
            {
                return ResourceDictionary["CoverGrid"] as Style;
            }
            else
            {
                // Every enum value other than Level and Cover falls back to this style.
                return ResourceDictionary["TransparentGrid"] as Style;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Supports one-way bindings only.
            throw new NotSupportedException();
        }

    }
}
