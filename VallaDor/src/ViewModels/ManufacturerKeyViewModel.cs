using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace VallaDor.ViewModels
{
    /// <summary>
    /// NIP i 8-bajtowy klucz producenta (16 cyfr szesnastkowych); wynikiem jest ten model jako sender
    /// ResultEventHandler, a null po anulowaniu.
    /// </summary>
    public class ManufacturerKeyViewModel : BindableBase
    {
        public event EventHandler ResultEventHandler;

        private bool _CloseWindow = false;
        public bool CloseWindow { get { return _CloseWindow; } set { SetProperty(ref _CloseWindow, value); } }

        private string _NIP = string.Empty;
        public string NIP { get { return _NIP; } set { SetProperty(ref _NIP, value); } }

        private string _KluczProducenta = string.Empty;
        public string KluczProducenta { get { return _KluczProducenta; } set { SetProperty(ref _KluczProducenta, value); } }

        public byte[] ManufacturerKey { get; private set; }

        public ICommand SelectedCommand { get; private set; }
        public void Selected_OnSubmit(object arg)
        {
            // Only the digits in NIP are counted, so separators pass: "123-456-78-90" is accepted.
            // The key must be exactly 16 hex digits, upper or lower case. On failure nothing
            // happens and the window stays open.
            if (NIP.Count(char.IsDigit) != 10 || KluczProducenta.Length != 16 || !KluczProducenta.All(Uri.IsHexDigit))
                return;
            // Each pair of characters becomes one byte, in order, so "0A1B..." starts with 0x0A,
            // 0x1B.
            ManufacturerKey = Enumerable.Range(0, 8).Select(i => byte.Parse(KluczProducenta.Substring(2 * i, 2), NumberStyles.HexNumber)).ToArray();
            // Raised before CloseWindow, so the handler can read ManufacturerKey while the window
            // is still open.
            ResultEventHandler?.Invoke(this, new EventArgs());
            CloseWindow = true;
        }

        public ICommand CanceledCommand { get; private set; }
        public void Canceled_OnSubmit(object arg)
        {
            ResultEventHandler?.Invoke(null, new EventArgs());
            CloseWindow = true;
        }

        public ManufacturerKeyViewModel(EventHandler eventHandler)
        {
            ResultEventHandler = eventHandler;
            SelectedCommand = new DelegateCommand<object>(Selected_OnSubmit, arg => true);
            CanceledCommand = new DelegateCommand<object>(Canceled_OnSubmit, arg => true);
        }
    }
}
