using System.Windows;

namespace Dragon
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The language saved on the About page is applied before the first page reads a
            // resource. AboutPage switches languages only once Resources.Culture is set.
            Dragon.Properties.Resources.Culture = Dragon.Properties.Settings.Default.DefaultCulture;
            base.OnStartup(e);
        }
    }
}
