using System;
using System.Collections.ObjectModel;
using System.Windows;
using VallaDor.Models;
using VallaDor.ViewModels;

namespace VallaDor.Views
{
    /// <summary>
    /// Akcja klawisza pilota blokującego piloty; wynik jako sender eventHandler, null po anulowaniu
    /// </summary>
    public partial class DodajAkcje_BlokujacyView : Window
    {
        public DodajAkcje_BlokujacyView(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze)
        {
            InitializeComponent();
            // Any change to CloseWindow closes the window. BeginInvoke defers Close until the
            // setter that raised the change has returned.
            this.DataContext = new DodajAkcje_BlokujacyViewModel(eventHandler, lista, wybranyPilotKlawisze);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        public DodajAkcje_BlokujacyView(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze, Obiekt obiekt, Wjazd wjazd, WybranyKlawiszEnum klawisz, bool blokuj, Podpis podpis)
        {
            InitializeComponent();
            // This overload also hands obiekt, wjazd, klawisz, blokuj and podpis to the view
            // model.
            this.DataContext = new DodajAkcje_BlokujacyViewModel(eventHandler, lista, wybranyPilotKlawisze, obiekt, wjazd, klawisz, blokuj, podpis);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }
    }
}
