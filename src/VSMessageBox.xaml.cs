using System.Windows;

namespace zenlavio
{
    /// <summary>
    /// A small message box. With closeButtonOnly it has no OK button, only the window's close
    /// button; OK closes it with DialogResult true.
    /// </summary>
    public partial class VSMessageBox
    {
        public VSMessageBox(Window owner, string title, string message, bool closeButtonOnly)
        {
            InitializeComponent();
            if (owner != null && owner.IsLoaded)
                Owner = owner;
            Title = title;
            textBlockMessage.Text = message;
            if (closeButtonOnly)
                buttonOk.Visibility = Visibility.Collapsed;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
