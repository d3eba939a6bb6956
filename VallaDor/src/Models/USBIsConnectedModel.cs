/*
 * Polls a HID device, found by vendor and product ID, every 500 ms on a DispatcherTimer. It raises
 * UpdateEventHandler only when the connected state changes, and handlers read the new state from
 * IsConnected. Dispose stops the polling.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using UrzadzenieHID;
namespace VallaDor.Models
{
    public class USBIsConnectedModel : IDisposable
    {
        private DispatcherTimer _Timer;
        private HumanInterfaceDevice _hid;
        private int _VendorID;
        private int _ProductID;
        private bool IsConnected_prev { get; set; }
        public bool IsConnected { get; private set; }
        public event EventHandler UpdateEventHandler;
        public USBIsConnectedModel(int vendorID, int productID)
        {
            _VendorID = vendorID;
            _ProductID = productID;
            _hid = new HumanInterfaceDevice(_VendorID, _ProductID);
            _Timer = new DispatcherTimer();
            _Timer.Tick += IRQ__Timer;
            _Timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _Timer.Start();
        }
        /// <summary>
        /// Runs on the dispatcher of the thread that created the model. IsConnected_prev starts
        /// false, so the first tick raises the event only if the device is already connected.
        /// </summary>
        private void IRQ__Timer(object sender, EventArgs e)
        {
            if (_hid == null)
                _hid = new HumanInterfaceDevice(_VendorID, _ProductID);
            IsConnected = _hid.IsConnected();
            if (IsConnected != IsConnected_prev)
                UpdateEventHandler?.Invoke(this, e);
            IsConnected_prev = IsConnected;
        }
        public void Dispose()
        {
            _Timer.Stop();
        }
    }
}
