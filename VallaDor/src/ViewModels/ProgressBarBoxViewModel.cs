using Prism.Mvvm;
using System;

namespace VallaDor.ViewModels
{
    /// <summary>
    /// Okno postępu: Update dostaje postęp 0..1 jako sender, Close zamyka okno.
    /// </summary>
    public class ProgressBarBoxViewModel : BindableBase
    {
        private bool _CloseWindow = false;
        public bool CloseWindow { get { return _CloseWindow; } set { SetProperty(ref _CloseWindow, value); } }

        public string Tekst { get; private set; }
        public double Maksimum { get; private set; }

        private double _Wartosc;
        public double Wartosc { get { return _Wartosc; } set { SetProperty(ref _Wartosc, value); } }

        /// <summary>
        /// Fits EventHandler. sender must be a boxed double, since a boxed float or int throws on
        /// unboxing. With Maksimum 200, a sender of 0.25 gives 50.
        /// </summary>
        public void Update(object sender, EventArgs e)
        {
            Wartosc = (double)sender * Maksimum;
        }

        public void Close(object sender, EventArgs e)
        {
            CloseWindow = true;
        }

        public ProgressBarBoxViewModel(string tekst, double maksimum)
        {
            Tekst = tekst;
            Maksimum = maksimum;
        }
    }
}
