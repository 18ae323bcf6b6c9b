/*
 * Shows and at once closes a borderless zero-size window created at the parent window's top-left
 * corner with a center-screen startup location.
 */
using System.Windows;

namespace zenlavio.Utility {
    public class CenterFileDialogHelper {
        public static void CenterFileDialog(Window parent) {
            Window window = new Window {
                Left = parent.Left,
                Top = parent.Top,
                Width = 0,
                Height = 0,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            window.Show();
            window.Close();
        }
    }
}
