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
        /// Shows the main window, then checks once for a newer release, which starts the updater
        /// and ends this program.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
            UpdateController.GetInstance().Update(Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
        }
    }
}
