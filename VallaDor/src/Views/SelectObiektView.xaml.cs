/*
 * A selection dialog that binds a SelectObiektViewModel over the given Obiekt list and the
 * caller's result handler. Both constructors subscribe to the view model's property changes and
 * close the window, through the dispatcher, once CloseWindow is reported. The mouse handler lets
 * the user move the window by dragging the label named label_Copy.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VallaDor.ViewModels;
using VallaDor.Models;

namespace VallaDor.Views
{
    /// <summary>
    /// Logika interakcji dla klasy SelectObiektView.xaml
    /// </summary>
    public partial class SelectObiektView : Window
    {
        public SelectObiektView(EventHandler eventHandler, ObservableCollection<Obiekt> lista)
        {
            InitializeComponent();

            // The subscription must follow the DataContext assignment, since it casts whatever
            // DataContext holds to INotifyPropertyChanged.
            this.DataContext = new SelectObiektViewModel(eventHandler, lista);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        /// <summary>
        /// Edit variant: the view model receives an existing obiekt and wjazd in addition to the
        /// list, while the close wiring stays the same.
        /// </summary>
        public SelectObiektView(EventHandler eventHandler, ObservableCollection<Obiekt> lista, Obiekt obiekt, Wjazd wjazd)
        {
            InitializeComponent();

            this.DataContext = new SelectObiektViewModel(eventHandler, lista, obiekt, wjazd);
            ((System.ComponentModel.INotifyPropertyChanged)DataContext).PropertyChanged += (s, e) => { if (e.PropertyName == "CloseWindow") Dispatcher.BeginInvoke(new Action(Close)); };
        }

        /// <summary>
        /// Clicks whose source is not a Label throw on the null cast; the empty catch turns them
        /// into no-ops.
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
