/*
 * Shows the manufacturer-key window, passes the caller's handler to its view model, and closes
 * when that view model raises PropertyChanged for CloseWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VallaDor.ViewModels;

namespace VallaDor.Views
{
    /// <summary>
    /// Interaction logic for ManufacturerKeyView.xaml
    /// </summary>
    public partial class ManufacturerKeyView : Window
    {
        public ManufacturerKeyView(EventHandler eventHandler)
        {
            InitializeComponent();
            // Close is queued with BeginInvoke instead of being called inside the handler, so it
            // runs after the change notification returns.
            this.DataContext = new ManufacturerKeyViewModel(eventHandler);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                String source = (e.Source as Label).Name;
                if ("label_Copy" == source)
                {
                    DragMove();
                }
            }
            catch
            {

            }
        }
    }
}
