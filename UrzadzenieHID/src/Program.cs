using System;
using System.Security.Cryptography;
using System.Threading;

namespace UrzadzenieHID
{
    class Program
    {
        const int VID = 0x04D8;
        const int PID = 0x55AB;

        static void Main(string[] args)
        {
            HumanInterfaceDevice przywolywacz = new HumanInterfaceDevice(VID, PID, "Przywolywacz");

            // Retries every 500 ms until a matching receiver is present and opens.
            while (!przywolywacz.Connect())
            {
                Console.WriteLine("Błąd przy połączeniu!");
                Thread.Sleep(500);
            }

            // Toggles on each report so only every other report is acknowledged, starting with the
            // first.
            bool zbyt_szybkie_odczyty = true;

            while (true)
            {

                byte[] odebrane;

                if (przywolywacz.Read(out odebrane))
                {
                    Console.WriteLine("Komenda USB: " + odebrane[0].ToString());
                    Console.WriteLine("Size: " + odebrane[1].ToString());

                    // Little-endian 16-bit counter from bytes 2 and 3, e.g. 0x34, 0x12 gives 4660.
                    Console.WriteLine("Licznik: " + (odebrane[2] | odebrane[3] << 8 & 0xFF00).ToString());

                    Console.WriteLine("ID (0 1 2 3): " + odebrane[6].ToString() + " " + odebrane[7].ToString() + " " + odebrane[8].ToString() + " " + odebrane[9].ToString());

                    // Bit 7 of byte 10 is the battery flag; the low 7 bits are the key code.
                    Console.WriteLine("Stan baterii: " + (odebrane[10] >> 7).ToString());
                    Console.WriteLine("Klawisz: " + (odebrane[10] & 127).ToString());

                    Console.WriteLine("Kanal pilota: " + (odebrane[9] & 0x03).ToString());
                    Console.WriteLine("Kanal odbiorczy: " + odebrane[11]);

                    // The received buffer is reused as the acknowledgement, with command 2 and
                    // size 1 written over its header.
                    odebrane[0] = 0x02;
                    odebrane[1] = 0x01;
                    odebrane[11] = (byte)(odebrane[9] & 0x03);

                    // Key code 127 assigns the remote a new random four-byte ID; bytes 4 and 5
                    // then take the new ID byte 3 and the key byte.
                    if ((odebrane[10] & 127) == 127)
                    {
                        byte[] losowyID = new byte[4];

                        using (RandomNumberGenerator rnd = RandomNumberGenerator.Create())
                        {
                            rnd.GetBytes(losowyID);
                        }

                        odebrane[6] = losowyID[0];
                        odebrane[7] = losowyID[1];
                        odebrane[8] = losowyID[2];
                        odebrane[9] = losowyID[3];

                        odebrane[4] = odebrane[9];
                        odebrane[5] = odebrane[10];
                    }



                    if (zbyt_szybkie_odczyty)
                    {
                        zbyt_szybkie_odczyty = false;
                        // Clearing the flag before writing means a failed acknowledgement is not
                        // retried on the next report.
                        if (!przywolywacz.Write(odebrane))
                        {
                            Console.WriteLine("Blad przy potwierdzeniu!");
                        }
                    }
                    else
                    {
                        zbyt_szybkie_odczyty = true;
                    }

                    Console.WriteLine();
                    Console.WriteLine();
                }
                else
                {
                    // A failed read (no report in time, or the receiver was unplugged) reconnects as
                    // at start, instead of reading again from a broken stream at once.
                    while (!przywolywacz.ReConnect())
                    {
                        Console.WriteLine("Błąd przy połączeniu!");
                        Thread.Sleep(500);
                    }
                }
            }
        }


    }
}
