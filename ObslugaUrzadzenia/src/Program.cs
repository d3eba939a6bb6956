/*
 * Opens the HID device with the fixed vendor and product ids and, if that succeeds, calls
 * PrzedstawSie 256 times, then waits for a key.
 */
using System;
using UrzadzenieHID;
using WspolneKlasy;

namespace ObslugaUrzadzenia
{
    class Program
    {
        const int VID = 1240;
        const int PID = 21931;

        static void Main(string[] args)
        {
            HumanInterfaceDevice myDevice = new HumanInterfaceDevice(VID, PID);

            if (myDevice.Connect())
            {
                byte[] odczytaneDaneI2C;


                for (int i = 0; i < 256; i++)
                {
                    // The counter i (0 to 255) becomes the fourth data byte.
                    FunkcjeUrzadzenia.PrzedstawSie(myDevice, new byte[2] { 0x01, 0x00 }, new byte[] { 0x01, 0x02, 0x03, (byte)i }, out odczytaneDaneI2C);

                }

            }


            // Runs whether or not Connect succeeded.
            Console.ReadKey();
        }
    }
}
