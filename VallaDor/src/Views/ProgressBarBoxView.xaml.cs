/*
 * A borderless progress window whose constructor hands the caller two delegates, one bound to the
 * view model's Update and one to its Close, so the caller drives the bar. The window closes itself
 * when the view model reports a CloseWindow change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VallaDor.ViewModels;

namespace VallaDor.Views
{
    /// <summary>
    /// Logika interakcji dla klasy ProgressBarBoxView.xaml
    /// </summary>
    public partial class ProgressBarBoxView : Window
    {
        public ProgressBarBoxView(string infromationText, double maxValue, out EventHandler updateEvent , out EventHandler closeEvent)
        {
            InitializeComponent();

            var data = new ProgressBarBoxViewModel(infromationText, maxValue);

            updateEvent = new EventHandler(data.Update);
            closeEvent = new EventHandler(data.Close);

            // The handler closes through Dispatcher.BeginInvoke, which defers Close until the
            // property-change notification has finished.
            this.DataContext = data;
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        /// <summary>
        /// Drags the window only when the click started on the label named label_Copy. A source
        /// that is not a Label yields null, and the resulting exception is swallowed, so such
        /// clicks do nothing.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if ("label_Copy" == (e.Source as Label).Name)
                {
                    this.DragMove();
                }
            }
            catch
            {

            }
        }
    }
}
