using System;
using System.Collections.ObjectModel;
using System.Windows;
using VallaDor.Models;
using VallaDor.ViewModels;

namespace VallaDor.Views
{
    /// <summary>
    /// Akcja klawisza pilota ID: obiekt i wjazd; wynik jako sender eventHandler, null po anulowaniu
    /// </summary>
    public partial class DodajAkcje_IDView : Window
    {
        public DodajAkcje_IDView(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze)
        {
            InitializeComponent();
            // The checked name must match the view model property exactly. Close is queued with
            // BeginInvoke instead of running inside the event.
            this.DataContext = new DodajAkcje_IDViewModel(eventHandler, lista, wybranyPilotKlawisze);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        public DodajAkcje_IDView(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze, Obiekt obiekt, Wjazd wjazd, WybranyKlawiszEnum klawisz)
        {
            InitializeComponent();
            // This overload also forwards obiekt, wjazd and klawisz to the view model.
            this.DataContext = new DodajAkcje_IDViewModel(eventHandler, lista, wybranyPilotKlawisze, obiekt, wjazd, klawisz);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }
    }
}
