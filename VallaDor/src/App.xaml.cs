using System.Windows;
using VallaDor.ViewModels;
using VallaDor.Views;

namespace VallaDor
{
    public partial class App : Application
    {
        /// <summary>
        /// Przed głównym oknem: NIP i klucz producenta; anulowanie zamyka program
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Keeps the application running when the key dialog, the only window so far, closes.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            ManufacturerKeyViewModel klucz = null;
            new ManufacturerKeyView((s, a) => klucz = s as ManufacturerKeyViewModel).ShowDialog();
            // klucz stays null unless the callback delivered a ManufacturerKeyViewModel.
            if (klucz == null)
            {
                Shutdown();
                return;
            }
            // From here on, closing the main window ends the program.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow = new MainView(klucz.NIP, klucz.ManufacturerKey);
            MainWindow.Show();
        }
    }
}
