using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using VallaDor.Models;

namespace VallaDor.ViewModels
{
    /// <summary>
    /// Wybór obiektu i jednego z jego wjazdów; wynikiem jest Przycisk_Wjazd jako sender ResultEventHandler, a null
    /// po anulowaniu.
    /// </summary>
    public class SelectObiektViewModel : BindableBase
    {
        public event EventHandler ResultEventHandler;

        private bool _CloseWindow = false;
        public bool CloseWindow { get { return _CloseWindow; } set { SetProperty(ref _CloseWindow, value); } }

        public ObservableCollection<Obiekt> ListaObiektow { get; private set; }

        private Obiekt _ListaObiektowSelectedItem;
        public Obiekt ListaObiektowSelectedItem { get { return _ListaObiektowSelectedItem; } set { SetProperty(ref _ListaObiektowSelectedItem, value); } }

        private Wjazd _ListaObiektowWjazdySelectedItem;
        public Wjazd ListaObiektowWjazdySelectedItem { get { return _ListaObiektowWjazdySelectedItem; } set { SetProperty(ref _ListaObiektowWjazdySelectedItem, value); } }

        public ICommand SelectedCommand { get; private set; }
        public void Selected_OnSubmit(object arg)
        {
            // An object and an entrance must both be chosen, otherwise the click is ignored and
            // the window stays open.
            if (ListaObiektowSelectedItem == null || ListaObiektowWjazdySelectedItem == null)
                return;
            // A new Przycisk_Wjazd is built on every confirmation, holding the selected items
            // themselves.
            ResultEventHandler?.Invoke(new Przycisk_Wjazd() { Obiekt = ListaObiektowSelectedItem, Wjazd = ListaObiektowWjazdySelectedItem }, new EventArgs());
            CloseWindow = true;
        }

        public ICommand CanceledCommand { get; private set; }
        public void Canceled_OnSubmit(object arg)
        {
            ResultEventHandler?.Invoke(null, new EventArgs());
            CloseWindow = true;
        }

        public SelectObiektViewModel(EventHandler eventHandler, ObservableCollection<Obiekt> lista)
        {
            ResultEventHandler = eventHandler;
            ListaObiektow = lista;
            // Both commands can always execute, so the selection check lives only in
            // Selected_OnSubmit.
            SelectedCommand = new DelegateCommand<object>(Selected_OnSubmit, arg => true);
            CanceledCommand = new DelegateCommand<object>(Canceled_OnSubmit, arg => true);
        }

        public SelectObiektViewModel(EventHandler eventHandler, ObservableCollection<Obiekt> lista, Obiekt obiekt, Wjazd wjazd) : this(eventHandler, lista)
        {
            // The given items are set as they are. Nothing checks that obiekt is in lista or that
            // wjazd belongs to obiekt.
            ListaObiektowSelectedItem = obiekt;
            ListaObiektowWjazdySelectedItem = wjazd;
        }
    }
}
