/*
 * The program's start: the log goes beside the store's database, then StartupUri opens
 * MainWindow.
 */
using System.IO;
using System.Windows;

namespace SliderViewWPF
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            CMyLog.LogFileDir = Path.GetDirectoryName(new MyDataStore().getDatabasePath());
            CMyLog.LogFileNameWithoutExtension = "SliderView";
            CMyLog.Level = CMyLog.LogLevel.ERROR;
            base.OnStartup(e);
        }
    }
}
