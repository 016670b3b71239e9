using System.Windows;
using System.Security;
using Privevex.Noah.JournalModule;
using Privevex.Noah.JournalModule.Logic;
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.Implementation;
using log4net;

namespace Journal
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
