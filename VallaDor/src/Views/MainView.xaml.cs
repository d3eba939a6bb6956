/*
 * Hosts the main window: builds a MainViewModel from the UI dispatcher, NIP and manufacturer key,
 * disposes it after the window closes, and handles the custom title-bar actions. The ScaleValue
 * dependency property is recomputed on each grid size change from the window size against an 800
 * by 840 layout, and coerced to at least 0.1.
 */
using VallaDor.Models;
using VallaDor.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VallaDor.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        public MainView(string NIP, byte[] manufacturerKey)
        {
            InitializeComponent();
            DataContext = new MainViewModel(Dispatcher, NIP, manufacturerKey);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                String source = (e.Source as Label).Name;
                if ("label_Copy" == source)
                {
                    // A double-click on the title label toggles the maximized state before
                    // DragMove; clicks on sources that are not Labels throw on the null cast and
                    // are swallowed.
                    if (e.ClickCount == 2)
                    {
                        if (this.WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                            this.WindowState = WindowState.Maximized;
                    }

                    DragMove();
                }
            }
            catch
            {

            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // The view model is disposed after the base close handling, and only if it implements
            // IDisposable.
            base.OnClosed(e);
            (DataContext as IDisposable)?.Dispose();
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinimalizeButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).WindowState = WindowState.Minimized;
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
                this.WindowState = WindowState.Maximized;
        }


        public double ScaleValue
        {
            get
            {
                return (double)GetValue(ScaleValueProperty);
            }

            set { SetValue(ScaleValueProperty, value); }
        }

        /// <summary>
        /// Defaults to 1.0; every assignment passes through the coercion callback before
        /// OnScaleValueChanged receives the old and new values.
        /// </summary>
        public static readonly DependencyProperty ScaleValueProperty =
        DependencyProperty.Register("ScaleValue",
        typeof(double), typeof(MainView),
        new UIPropertyMetadata(1.0, OnScaleValueChanged, OnCoerceScaleValue));

        private static object OnCoerceScaleValue(DependencyObject o, object value)
        {
            MainView mainWindow = o as MainView;
            if (mainWindow != null)
                return mainWindow.OnCoerceScaleValue((double)value);
            else return value;
        }

        private static void OnScaleValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MainView mainWindow = o as MainView;
            if (mainWindow != null)
                mainWindow.OnScaleValueChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// NaN becomes 1.0, and anything below 0.1, including zero or negative values, is raised to
        /// 0.1; larger values pass unchanged.
        /// </summary>
        protected virtual double OnCoerceScaleValue(double value)
        {
            if (double.IsNaN(value))
                return 1.0f;

            value = Math.Max(0.1, value);
            return value;
        }

        protected virtual void OnScaleValueChanged(double oldValue, double newValue)
        {
        }

        private void MainGrid_SizeChanged(object sender, EventArgs e)
        {
            CalculateScale();
        }

        private void CalculateScale()
        {
            double yScale = ActualHeight / 840f ;
            double xScale = ActualWidth / 800f ;
            // The smaller ratio keeps the whole 800 by 840 layout visible: a 1600 by 1260 window
            // gives 2.0 and 1.5, so the scale is 1.5.
            double value = Math.Min(xScale, yScale);
            // Coerced here through the static callback with myMainView, and again by the property
            // system on assignment.
            this.ScaleValue = (double)OnCoerceScaleValue(this.myMainView, value);
        }
    }
}
