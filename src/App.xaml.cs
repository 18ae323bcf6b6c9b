using System.Linq;
using System.Reflection;
using System.Windows;
using zenlavio.Controller;

namespace zenlavio
{
    public partial class App : Application
    {
        /// <summary>
        /// The window a message box belongs to: the active one, else the main window.
        /// </summary>
        public static Window ActiveWindow
        {
            get { return Current.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive) ?? Current.MainWindow; }
        }

        /// <summary>
        /// Checks once for a newer release, which starts the updater and ends this program, then
        /// shows the main window.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UpdateController.GetInstance().Update(Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
            new MainWindow().Show();
        }
    }
}
