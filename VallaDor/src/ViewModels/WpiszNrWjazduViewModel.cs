using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows.Input;
using VallaDor.Models;

namespace VallaDor.ViewModels
{
    /// <summary>
    /// Numer wjazdu 1-255; wynikiem jest Wjazd jako sender ResultEventHandler, a null po anulowaniu.
    /// </summary>
    public class WpiszNrWjazduViewModel : BindableBase
    {
        public event EventHandler ResultEventHandler;

        private bool _CloseWindow = false;
        public bool CloseWindow { get { return _CloseWindow; } set { SetProperty(ref _CloseWindow, value); } }

        /// <summary>
        /// Starts at "1", so confirming without typing gives entrance 1.
        /// </summary>
        private string _NumerWjazdu = "1";
        public string NumerWjazdu { get { return _NumerWjazdu; } set { SetProperty(ref _NumerWjazdu, value); } }

        public ICommand SelectedCommand { get; private set; }
        public void Selected_OnSubmit(object arg)
        {
            byte numer;
            // byte.TryParse rejects empty text, negative numbers and values above 255, and 0 is
            // refused here, so only 1-255 pass. An invalid entry leaves the window open.
            if (!byte.TryParse(NumerWjazdu, out numer) || numer == 0)
                return;
            ResultEventHandler?.Invoke(new Wjazd() { Numer = numer }, new EventArgs());
            CloseWindow = true;
        }

        public ICommand CanceledCommand { get; private set; }
        public void Canceled_OnSubmit(object arg)
        {
            ResultEventHandler?.Invoke(null, new EventArgs());
            CloseWindow = true;
        }

        public WpiszNrWjazduViewModel(EventHandler eventHandler)
        {
            ResultEventHandler = eventHandler;
            SelectedCommand = new DelegateCommand<object>(Selected_OnSubmit, arg => true);
            CanceledCommand = new DelegateCommand<object>(Canceled_OnSubmit, arg => true);
        }
    }
}
