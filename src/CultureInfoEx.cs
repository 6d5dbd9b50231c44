/*
 * Extends CultureInfo with a display label: the constructor classifies the culture name once into
 * a country code, and DisplayLanName returns a fixed Chinese label for zh-CN or zh-TW and the
 * culture's NativeName for anything else.
 */
using System.Globalization;

namespace Dragon
{
    public class CultureInfoEx : CultureInfo
    {
        enum CountryCode
        {
            OTHERS = 0,
            CHINA = 86,
            TAIWAN = 886,
            UNDEFINED = 0xFF,
        }

        /// <summary>
        /// Only an initial value; the constructor always replaces it with one of the other three
        /// codes.
        /// </summary>
        private CountryCode countryCode = CountryCode.UNDEFINED;

        public CultureInfoEx(string strCountry) : base(strCountry)
        {
            // The match ignores case, so "ZH-cn" counts too; a name the base constructor rejects
            // throws before this runs.
            if (string.Compare(strCountry, "zh-CN", true) == 0)
            {
                countryCode = CountryCode.CHINA;
            }
            else if (string.Compare(strCountry, "zh-TW", true) == 0)
            {
                countryCode = CountryCode.TAIWAN;
            }
            else
            {
                countryCode = CountryCode.OTHERS;
            }
        }

        public string DisplayLanName
        {
            get
            {
                string displayName = this.NativeName;
                switch (countryCode)
                {
                    case CountryCode.CHINA:
                        displayName = "简体中文";
                        break;
                    case CountryCode.TAIWAN:
                        displayName = "繁體中文";
                        break;
                    default:
                        break;
                }

                return displayName;
            }
        }
    }
}
