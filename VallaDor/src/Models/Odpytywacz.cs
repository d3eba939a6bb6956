/*
 * Runs a fixed radio sequence for each receiver in a list through a USB HID device with the vendor
 * and product ids below. Odpytaj handles the receivers one after another with pauses and then
 * raises flagaKoncaSafe, which another thread can read under the lock. PobudzUrzadzenie performs
 * the per-receiver sequence, and its result is not used by Odpytaj.
 */
using System.Collections.Generic;
using ObslugaPuszki;
using RejestryPuszki = ObslugaPuszki.RejestryPuszki;
using ObslugaUrzadzenia;
using UrzadzenieHID;
using System.Threading;

namespace VallaDor.Models
{
    public class Odpytywacz
    {
        const int vendorID = 0x04D8;
        const int productID = 0x55AB;

        /// <summary>
        /// Must be set before Odpytaj runs; a null list makes the foreach throw.
        /// </summary>
        public List<Odbiornik> urzadzeniaDoOdpytania = null;

        private bool flagaKonca = false;

        /// <summary>
        /// Guards flagaKonca so that the flag written by the polling thread is read consistently
        /// from other threads.
        /// </summary>
        object myLock = new object();

        public bool flagaKoncaSafe
        {
            get
            {
                lock (myLock)
                {
                    return flagaKonca;
                }
            }
            set
            {
                lock (myLock)
                {
                    flagaKonca = value;
                }
            }
        }

        public void Odpytaj()
        {
            // Waits a second before the first receiver and 200 ms after each one. The end flag is
            // set only when the loop completes, so an exception from any receiver leaves it false.
            Thread.Sleep(1000);
            foreach (Odbiornik urzadzenie in urzadzeniaDoOdpytania)
            {
                PobudzUrzadzenie(urzadzenie);
                Thread.Sleep(200);
            }

            flagaKoncaSafe = true;
        }

        /// <summary>
        /// Returns false at the first step that does not succeed; a new dongle connection is opened
        /// for every receiver and closed when it is done.
        /// </summary>
        public bool PobudzUrzadzenie(Odbiornik urzadzenie)
        {
            // The using block disposes the connection on every return path, including each early
            // false.
            using (HumanInterfaceDevice dev = new HumanInterfaceDevice(vendorID, productID))
            {
                if (dev.Connect() == true)
                {
                    // Each step runs only if every earlier one reported Powodzenie. Radio mode,
                    // radio reset, encryption off and the RejestryRadiaWysylanieJakoPakiet
                    // registers all come before the payload length is set.
                    if (UstawieniaPuszki.ZmienRadio(dev, RejestryPuszki.Radio.HCS_TRYB_NASLUCH) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }

                    if (FunkcjePuszki.ResetujRadio(dev) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }

                    if (UstawieniaPuszki.WylaczSzyfrowanieTransmisji(dev) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }

                    if (FunkcjePuszki.UstawRejestryRadia(dev, UstawieniaHCS.RejestryRadiaWysylanieJakoPakiet) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }

                    // Written after the RejestryRadiaWysylanieJakoPakiet table, so 36 takes
                    // precedence over any earlier write to REG_PAYLOADLENGTH.
                    WspolneKlasy.UstawienieRejestru[] ustawienia_rejestrRadia = new WspolneKlasy.UstawienieRejestru[]
                    {
                        new WspolneKlasy.UstawienieRejestru
                        {
                            Adres = RejestryRadia_FSK_OOK.REG_PAYLOADLENGTH,
                            Wartosc = 36
                        }
                    };

                    if (FunkcjePuszki.UstawRejestryRadia(dev, ustawienia_rejestrRadia) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }

                    // The timeout and radio setup above are in place before Wybudz. After it, the
                    // registers switch to konfiguracjaRadiaSerwisowa before OdezwijSie.
                    if (UstawieniaPuszki.ZmienTimeOut(dev, Odbiornik.SearchingTimeOutWybudzanie_ms) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }

                    if (urzadzenie.Wybudz(dev) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }

                    if (FunkcjePuszki.UstawRejestryRadia(dev, Odbiornik.konfiguracjaRadiaSerwisowa) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }
                
                    if (urzadzenie.OdezwijSie(dev) != WspolneKlasy.RezultatFunkcji.Powodzenie)
                    {
                        return false;
                    }

                }
                else
                {
                    // A failed Connect returns false before any radio step.
                    return false;
                }
            }

            return true;
        }
    }
}
