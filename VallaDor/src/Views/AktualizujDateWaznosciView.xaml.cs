using System;
using System.Windows;
using VallaDor.ViewModels;

namespace VallaDor.Views
{
    /// <summary>
    /// Nowa data ważności pilota z programatora; eventHandler dostaje model po zamknięciu
    /// </summary>
    public partial class AktualizujDateWaznosciView : Window
    {
        public AktualizujDateWaznosciView(EventHandler eventHandler, string NIP)
        {
            InitializeComponent();
            this.DataContext = new AktualizujDateWaznosciViewModel(eventHandler, NIP);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }
    }
}
