/*
 * Hosts two console plug-ins in one WPF window on a thread of its own, and blocks until that
 * window closes. A plug-in whose Initialize returns false gets no page. Every plug-in still gets a
 * message once the window has rendered.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NOAHConsoleLib.Common;

namespace Examples
{
    /// <summary>
    /// 013 and 015: the console host's part (WPF, so Windows only): creates each plug-in, calls Initialize,
    /// shows its control in a window and, once shown, passes each a message.
    /// </summary>
    public static class ConsoleHostExample
    {
        public static void Run()
        {
            Thread ui = new Thread(() =>
            {
                IPlugin[] plugins = { new NoahMessagePlugin.NoahMessageCtrl(), new NoahServerAdministration.NoahServerAdministrationCtrl() };
                // One row for each plug-in, including any that failed to initialize.
                UniformGrid pages = new UniformGrid { Rows = plugins.Length };
                foreach (IPlugin plugin in plugins)
                {
                    if (plugin.Initialize())
                    {
                        pages.Children.Add(new GroupBox { Header = plugin.GroupCaption + ": " + plugin.Caption, Content = plugin });
                    }
                }
                Window window = new Window { Title = "Noah console", Width = 900, Height = 700, Content = pages };
                window.ContentRendered += delegate
                {
                    foreach (IPlugin plugin in plugins)
                    {
                        plugin.SendMessage(new PluginMsg());
                    }
                };
                // Application.Run returns when the window closes, which ends the thread.
                new Application().Run(window);
            });
            // WPF needs an STA thread, and Join keeps Run waiting until the window is closed.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
        }
    }
}
