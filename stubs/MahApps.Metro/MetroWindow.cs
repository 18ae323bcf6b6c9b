// Stand-in for the MahApps.Metro window library, which NuGet does not serve here: MetroWindow is a
// plain WPF Window, and Invoke runs an action on the dispatcher of a WPF object.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public static class DispatcherObjectExtensions
    {
        public static void Invoke(this DispatcherObject dispatcherObject, Action action)
        {
            if (dispatcherObject.Dispatcher.CheckAccess())
                action();
            else
                dispatcherObject.Dispatcher.Invoke(action);
        }
    }
}
