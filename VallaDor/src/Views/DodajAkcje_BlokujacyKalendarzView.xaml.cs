using System;
using System.Collections.ObjectModel;
using System.Windows;
using VallaDor.Models;
using VallaDor.ViewModels;

namespace VallaDor.Views
{
    /// <summary>
    /// Akcja klawisza pilota blokującego kalendarz; wynik jako sender eventHandler, null po anulowaniu
    /// </summary>
    public partial class DodajAkcje_BlokujacyKalendarzView : Window
    {
        public DodajAkcje_BlokujacyKalendarzView(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze)
        {
            InitializeComponent();
            // The view model must implement INotifyPropertyChanged or the cast throws. Close is
            // queued with BeginInvoke, after the CloseWindow change has been handled.
            this.DataContext = new DodajAkcje_BlokujacyKalendarzViewModel(eventHandler, lista, wybranyPilotKlawisze);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        public DodajAkcje_BlokujacyKalendarzView(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze, Obiekt obiekt, Wjazd wjazd, WybranyKlawiszEnum klawisz, bool blokuj)
        {
            InitializeComponent();
            // This overload also forwards obiekt, wjazd, klawisz and blokuj to the view model.
            this.DataContext = new DodajAkcje_BlokujacyKalendarzViewModel(eventHandler, lista, wybranyPilotKlawisze, obiekt, wjazd, klawisz, blokuj);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }
    }
}
