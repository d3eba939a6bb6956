using System;
using System.Windows;
using VallaDor.Models;
using VallaDor.ViewModels;

namespace VallaDor.Views
{
    /// <summary>
    /// Akcja klawisza pilota serwisowego: numer wjazdu; wynik jako sender eventHandler, null po anulowaniu
    /// </summary>
    public partial class DodajAkcje_SerwisowyView : Window
    {
        public DodajAkcje_SerwisowyView(EventHandler eventHandler, PilotKlawiszeEnum wybranyPilotKlawisze)
        {
            InitializeComponent();
            // No object list is taken here, unlike the other action windows. Closing waits on
            // BeginInvoke until the CloseWindow notification has finished.
            this.DataContext = new DodajAkcje_SerwisowyViewModel(eventHandler, wybranyPilotKlawisze);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        public DodajAkcje_SerwisowyView(EventHandler eventHandler, PilotKlawiszeEnum wybranyPilotKlawisze, Int32 numerWjazdu, WybranyKlawiszEnum klawisz)
        {
            InitializeComponent();
            // numerWjazdu and klawisz are forwarded as given, with no range check here.
            this.DataContext = new DodajAkcje_SerwisowyViewModel(eventHandler, wybranyPilotKlawisze, numerWjazdu, klawisz);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }
    }
}
