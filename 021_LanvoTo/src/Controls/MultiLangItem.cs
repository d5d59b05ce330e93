/*
 * Wraps a localization key so a control can show its translated text, falling back to the key when
 * the lookup gives null, empty or whitespace.
 */
using System;
using Apps.Localization;

namespace LanvoTo.Controls
{
    public class MultiLangItem
    {
        private string key;
        public MultiLangItem(string key)
        {
            this.key = key;
        }

        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        private string displayValue;
        public string DisplayValue
        {
            get
            {
                // The lookup runs on every read, so the text follows the current language; the
                // field holds only the last result.
                displayValue = AppLocalizationService.GetLang(key);
                if (String.IsNullOrWhiteSpace(displayValue))
                {
                    return key;
                }
                else
                    return displayValue;
            }
        }

        public string Name
        {
            get { return key; }
        }

        /// <summary>
        /// Returns the raw key, not the translation, as Name does.
        /// </summary>
        public override string ToString()
        {
            return key;
        }
    }
}
