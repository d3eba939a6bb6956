/*
 * A dialog that binds a WpiszNrWjazduViewModel carrying the caller's result handler. It closes
 * itself through the dispatcher when the view model reports a CloseWindow change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VallaDor.ViewModels;

using VallaDor.Models;

namespace VallaDor.Views
{
    /// <summary>
    /// Logika interakcji dla klasy WpiszNrWjazduView.xaml
    /// </summary>
    public partial class WpiszNrWjazduView : Window
    {
        public WpiszNrWjazduView(EventHandler eventHandler)
        {
            InitializeComponent();

            this.DataContext = new WpiszNrWjazduViewModel(eventHandler);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        /// <summary>
        /// Only a press on the label named label_Copy starts DragMove. Any other source, including
        /// a non-Label whose cast gives null, is ignored by the empty catch.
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
