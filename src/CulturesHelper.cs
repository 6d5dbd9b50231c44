using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Dragon
{
    /// <summary>
    /// The languages the program ships resources for, and the switch between them.
    /// </summary>
    public static class CulturesHelper
    {
        /// <summary>
        /// English (the neutral resources) and the two cultures of the satellite resources.
        /// </summary>
        private static readonly List<CultureInfoEx> supportedCultures = new List<CultureInfoEx>
        {
            new CultureInfoEx("en-US"),
            new CultureInfoEx("zh-TW"),
            new CultureInfoEx("zh-CN"),
        };

        public static List<CultureInfoEx> SupportedCultures
        {
            get { return supportedCultures; }
        }

        /// <summary>
        /// Switches the resources to the culture, saves it as the language for the next start, and
        /// refreshes the application resource "Resources" so that texts bound to it change.
        /// </summary>
        public static void ChangeCulture(CultureInfoEx culture)
        {
            Dragon.Properties.Resources.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            Dragon.Properties.Settings.Default.DefaultCulture = culture;
            Dragon.Properties.Settings.Default.Save();

            ((ObjectDataProvider)Application.Current.FindResource("Resources")).Refresh();
        }
    }
}
