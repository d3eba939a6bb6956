using HidSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UrzadzenieHID
{
    /// <summary>
    /// Wraps one HID device chosen by vendor ID, product ID, a fixed manufacturer string and a
    /// product name; only the opened stream is released on Dispose.
    /// </summary>
    public class HumanInterfaceDevice : IDisposable
    {

        private HidDeviceLoader hidDeviceLoader;
        private List<HidSharp.HidDevice> allDevices;

        private HidSharp.HidDevice myDevice;
        private HidSharp.HidStream myDeviceStream;

        private int vendorID;
        private int productID;

        private int maxFeatureReportLength { get; set; }
        private int maxInputReportLength { get; set; }
        private int maxOutputReportLength { get; set; }
        private int productVersion { get; set; }
        private string devicePath { get; set; }
        private string manufacturer { get; set; }
        private string productName { get; set; }
        private string serialNumber { get; set; }

        public int VendorID { get { return vendorID; } }
        public int ProductID { get { return productID; } }

        public int MaxFeatureReportLength { get { return maxFeatureReportLength; } }
        public int MaxInputReportLength { get { return maxInputReportLength; } }
        public int MaxOutputReportLength { get { return maxOutputReportLength; } }
        public int ProductVersion { get { return productVersion; } }
        public string DevicePath { get { return devicePath; } }
        public string Manufacturer { get { return manufacturer; } }
        public string ProductName { get { return productName; } }
        public string SerialNumber { get { return serialNumber; } }

        private string productNameToCheck = "Uniwersalny Konfigurator Radiowy";

        public HumanInterfaceDevice(int VendorID, int ProductID)
        {
            vendorID = VendorID;
            productID = ProductID;

            FindDevice();

        }

        public HumanInterfaceDevice(int VendorID, int ProductID, string productName)
        {
            vendorID = VendorID;
            productID = ProductID;

            productNameToCheck = productName;

            FindDevice();

        }

        public bool Connect()
        {
            FindDevice();

            if (myDevice == null) return false;

            // FindDevice leaves these fields from the last successful lookup, so both string
            // checks are repeated here before opening.
            if (!Manufacturer.Equals("Brirazo s. j."))
                return false;

            if (!ProductName.Equals(productNameToCheck))
                return false;

            if (!myDevice.TryOpen(out myDeviceStream))
                return false;

            return true;
        }

        public void Dispose()
        {
            if (myDeviceStream != null)
                myDeviceStream.Dispose();
        }

        public bool ReConnect()
        {
            // FindDevice skips the search while myDevice is set, so clearing it forces a fresh
            // enumeration. The stream opened before is released first.
            Dispose();
            myDevice = null;
            return Connect();
        }

        public bool Write(byte[] buffer)
        {
            try
            {
                // Prepends report ID 0, so a 64-byte payload is sent as 65 bytes; callers pass the
                // payload without the ID byte.
                byte[] arr = new byte[buffer.Length + 1];
                buffer.CopyTo(arr, 1);
                arr[0] = 0;
                buffer = arr;

                myDeviceStream.Write(buffer);

                return true;
            }
            catch { }
            // Any failure, including a stream that was never opened, is reported only as false.
            return false;
        }

        public bool Read(out byte[] buffer)
        {
            try
            {
                buffer = myDeviceStream.Read();
                // Strips the leading report ID byte, so index 0 of the result is the first payload
                // byte.
                byte[] arr = new byte[buffer.Length - 1];
                Array.Copy(buffer, 1, arr, 0, arr.Length);
                buffer = arr;

                return true;
            }
            catch { }
            buffer = null;
            return false;
        }
        public bool IsConnected()
        {
            // Uses the loader created by FindDevice, so this throws if no FindDevice call got that
            // far.
            allDevices = hidDeviceLoader.GetDevices(vendorID, productID).ToList();

            HidSharp.HidDevice device = allDevices.FirstOrDefault(dev => dev.Manufacturer.Equals("Brirazo s. j.") && dev.ProductName.Equals(productNameToCheck));

            if (device != null) return true;

            return false;
        }



        private void FindDevice()
        {
            // The lookup runs only while no device is held; once found, later calls keep the same
            // device and cached descriptor values.
            if (myDevice == null)
            {
                try
                {
                    hidDeviceLoader = new HidDeviceLoader();
                    allDevices = hidDeviceLoader.GetDevices(vendorID, productID).ToList();

                    // If nothing matches, myDevice stays null and the next line throws; the empty
                    // catch then leaves the descriptor fields unchanged.
                    myDevice = allDevices.FirstOrDefault(dev => dev.Manufacturer.Equals("Brirazo s. j.") && dev.ProductName.Equals(productNameToCheck));


                    // Pobierz deskryptor urzadzenia
                    devicePath = myDevice.DevicePath;
                    manufacturer = myDevice.Manufacturer;
                    maxFeatureReportLength = myDevice.MaxFeatureReportLength;
                    maxInputReportLength = myDevice.MaxInputReportLength;
                    maxOutputReportLength = myDevice.MaxOutputReportLength;
                    productName = myDevice.ProductName;
                    productVersion = myDevice.ProductVersion;
                    serialNumber = myDevice.SerialNumber;
                }

                catch { }
            }
        }
    }
}
