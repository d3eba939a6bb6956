using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using UrzadzenieHID;
using WspolneKlasy;
using ObslugaPuszki;
using RejestryPuszki = ObslugaPuszki.RejestryPuszki;
using ObslugaUrzadzenia;

namespace VallaDor.Models
{
    /// <summary>
    /// Searches for receivers through a HID programmer on a background thread, and can read their
    /// names on a second thread; both threads end by raising FinishedEventHandler.
    /// </summary>
    public class PoszukiwaczUrzadzen
    {
        /// <summary>
        /// Transmit power levels tried one after another during the search; reading names always
        /// uses the last entry.
        /// </summary>
        private static byte[] OutputPower = new byte[] { 5, 10, 15 };
        private int OutputPowerCount = OutputPower.Count();
        private ObservableCollection<Odbiornik> noweOdbiorniki = new ObservableCollection<Odbiornik>();
        public PoszukiwaczUrzadzenErrorCode ErrorCode { get; private set; }

        private HumanInterfaceDevice _hid;
        private Int32 VID;
        private Int32 PID;
        private Thread _watekSzukania;
        private Thread _watekNazw;
        public byte[] NIP;


        private ObservableCollection<Odbiornik> znalezioneOdbiorniki;
        byte[] IdTransmisji;

        public event EventHandler FoundNewOdbiornikEventHandler;
        public event EventHandler ReadNameOfOdbiornikEventHandler;
        public event EventHandler FinishedEventHandler;


        public PoszukiwaczUrzadzen(Int32 vid, Int32 pid)
        {
            this.VID = vid;
            this.PID = pid;
            // The search thread is created once, so Start works only once per instance; a second
            // Thread.Start throws.
            _watekSzukania = new Thread(Szukaj);
        }

        public void Start()
        {

            _watekSzukania.Start();
        }
        public void GetNames(ObservableCollection<Odbiornik> list)
        {
            // The list is kept by reference and indexed from the worker thread; Count is read
            // again on every pass.
            this.znalezioneOdbiorniki = list;
            // Reuses the _hid connection opened by Szukaj, so a search must have run first.
            _watekNazw = new Thread(ReadNames);
            _watekNazw.Start();
        }

        public void Stop()
        {
            // Abort is repeated every 100 ms until the thread is gone, because it does not always
            // take effect at once. The name-reading thread is not stopped here.
            while (_watekSzukania.IsAlive)
            {
                _watekSzukania.Abort();
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Kończy wątek, w którym wystąpił błąd (szukanie albo odczyt nazw); jego catch ustawia ErrorCode
        /// </summary>
        private void ErrorHandler()
        {
            // Abort throws ThreadAbortException here, so the return after each call is not
            // reached. The catch records every failed step as Unknown, and finally still raises
            // FinishedEventHandler.
            Thread.CurrentThread.Abort();
        }

        private void Szukaj()
        {
            try
            {
                Random rnd = new Random();
                // Three random bytes form the common prefix of all 256 addresses queried in this
                // run.
                IdTransmisji = new byte[3];
                rnd.NextBytes(IdTransmisji);

                noweOdbiorniki.Clear();



                _hid = new HumanInterfaceDevice(VID, PID);

                // This is the only path that sets ProgrammerError; finally still raises
                // FinishedEventHandler.
                if (!_hid.Connect())
                {
                    ErrorCode = PoszukiwaczUrzadzenErrorCode.ProgrammerError;
                    return;
                }

                if (UstawieniaPuszki.ZmienRadio(_hid, RejestryPuszki.Radio.serwisowy) != RezultatFunkcji.Powodzenie)
                {
                    ErrorHandler();
                    return;
                }


                if (FunkcjePuszki.ResetujRadio(_hid) != RezultatFunkcji.Powodzenie)
                {
                    ErrorHandler();
                    return;
                }

                if (UstawieniaPuszki.WylaczSzyfrowanieTransmisji(_hid) != RezultatFunkcji.Powodzenie)
                {
                    ErrorHandler();
                    return;
                }

                // Rounds per power level: a round with answers resets the silence count. On any
                // level but the last, the first silent round ends that level. The last level needs
                // two silent rounds in a row. Each level stops after 5 rounds, e.g. answer,
                // silent, silent on the last level is 3 rounds.
                for (int i = 0; i < OutputPowerCount; i++)
                {
                    bool wait = true;
                    int loopCount = 0;
                    int NoAnswerCount = 0;
                    while (wait)
                    {
                        loopCount++;

                        // The radio is set up again each round because the query step below leaves
                        // it in the service configuration.
                        if (FunkcjePuszki.UstawRejestryRadia(_hid, UstawieniaHCS.RejestryRadiaWysylanieJakoPakiet) != RezultatFunkcji.Powodzenie)
                        {
                            ErrorHandler();
                            return;
                        }

                        var ustawienieRejestru = new UstawienieRejestru[]
                       {
                    new UstawienieRejestru {Adres = RejestryRadia_FSK_OOK.REG_PAYLOADLENGTH, Wartosc=36},
                       };

                        if (FunkcjePuszki.UstawRejestryRadia(_hid, ustawienieRejestru) != RezultatFunkcji.Powodzenie)
                        {
                            ErrorHandler();
                            return;
                        }



                        if (UstawieniaRadia.UstawNowaMocNadawania(_hid, OutputPower[i]) != RezultatFunkcji.Powodzenie)
                        {
                            ErrorHandler();
                            return;
                        }

                        if (UstawieniaPuszki.ZmienTimeOut(_hid, Odbiornik.SearchingTimeOutWybudzanie_ms) != RezultatFunkcji.Powodzenie)
                        {
                            ErrorHandler();
                            return;
                        }

                        if (Odbiornik.WybudzWszystkieUrzadzenia(_hid) != RezultatFunkcji.Powodzenie)
                        {
                            ErrorHandler();
                            return;
                        }


                        if (FunkcjePuszki.UstawRejestryRadia(_hid, Odbiornik.konfiguracjaRadiaSerwisowa) != RezultatFunkcji.Powodzenie)
                        {
                            ErrorHandler();
                            return;
                        }

                        // Answers use their own timeout, separate from the wake-up timeout.
                        if (UstawieniaPuszki.ZmienTimeOut(_hid, Odbiornik.SearchingTimeOutAnswer_ms) != RezultatFunkcji.Powodzenie)
                        {
                            ErrorHandler();
                            return;
                        }

                        if (OdpytajWszystkieNumery())
                        {
                            NoAnswerCount = 0;
                        }
                        else
                        {
                            if (OutputPowerCount == (i + 1))
                            {
                                NoAnswerCount++;
                                if (NoAnswerCount >= 2)
                                    wait = false;
                            }
                            else
                                wait = false;
                        }

                        if (loopCount >= 5)
                            wait = false;
                        Thread.Sleep(200);
                    }
                }

                // None is set only after every power level has finished without an exception.
                ErrorCode = PoszukiwaczUrzadzenErrorCode.None;

            }
            catch
            {
                ErrorCode = PoszukiwaczUrzadzenErrorCode.Unknown;
            }
            finally
            {
                FinishedEventHandler(this, null);
            }
        }



        private bool OdpytajWszystkieNumery()
        {
            bool wynik = false;
            
            byte[] DaneOdbiornika;

            // The last address byte runs from 0 to 255, giving 256 query slots.
            for (int i = 0; i < 256; i++)
            {
                if (ObslugaUrzadzenia.FunkcjeUrzadzenia.PrzedstawSie(_hid, Odbiornik.Klasa, new byte[] { IdTransmisji[0], IdTransmisji[1], IdTransmisji[2], (byte)i }, out DaneOdbiornika) == RezultatFunkcji.Powodzenie)
                {

                    // The answer must hold at least 9 bytes: a 4-byte receiver number followed by
                    // a 5-byte NIP.
                    byte[] nr_rdo = new byte[] { DaneOdbiornika[0], DaneOdbiornika[1], DaneOdbiornika[2], DaneOdbiornika[3] };
                    Thread.Sleep(10);
                    byte[] nip = new byte[5];
                    byte[] nipPusty = new byte[5] { 0, 0, 0, 0, 0 };
                    byte[] nipSkasowany = new byte[5] { 0xff, 0xff, 0xff, 0xff, 0xff };
                    Array.Copy(DaneOdbiornika, 4, nip, 0, 5);
                    // Accepted if the NIP matches, is all zeros or is all 0xFF. NIP must be set
                    // before Start; if it is null, SequenceEqual throws and the run ends as
                    // Unknown.
                    if (nip.SequenceEqual(NIP) || nip.SequenceEqual(nipPusty) || nip.SequenceEqual(nipSkasowany))
                    {
                        
                        // The payload is the 2 class bytes followed by the 4-byte receiver number.
                        byte[] ack_data = new byte[] { Odbiornik.Klasa[0], Odbiornik.Klasa[1], DaneOdbiornika[0], DaneOdbiornika[1], DaneOdbiornika[2], DaneOdbiornika[3] };

                        FunkcjePuszki.WyslijPakietNACK(_hid, ack_data);

                        // A receiver that answers in several rounds or at several power levels is
                        // added and reported each time.
                        Odbiornik np = new Odbiornik(nr_rdo, new byte[0]);
                        noweOdbiorniki.Add(np);
                        // Raised on the search thread, so subscribers have to move UI work to the
                        // UI thread.
                        FoundNewOdbiornikEventHandler(np, null);

                        wynik = true;
                    }
                }
            }
            return wynik;
        }


        private void ReadNames()
        {
            try
            {

                // Waits 400 ms before the first receiver and 100 ms between receivers.
                Thread.Sleep(400);
                for (int i = 0; i < znalezioneOdbiorniki.Count; i++)
                {
                    Thread.Sleep(100);

                    if (znalezioneOdbiorniki[i].Virtual)
                        continue;

                    if (FunkcjePuszki.UstawRejestryRadia(_hid, UstawieniaHCS.RejestryRadiaWysylanieJakoPakiet) != RezultatFunkcji.Powodzenie)
                    {
                        ErrorHandler();
                        return;
                    }

                    var ustawienieRejestru = new UstawienieRejestru[]
                   {
                    new UstawienieRejestru {Adres = RejestryRadia_FSK_OOK.REG_PAYLOADLENGTH, Wartosc=36},
                   };

                    if (FunkcjePuszki.UstawRejestryRadia(_hid, ustawienieRejestru) != RezultatFunkcji.Powodzenie)
                    {
                        ErrorHandler();
                        return;
                    }

                    if (UstawieniaRadia.UstawNowaMocNadawania(_hid, OutputPower[OutputPowerCount - 1]) != RezultatFunkcji.Powodzenie)
                    {
                        ErrorHandler();
                        return;
                    }


                    if (UstawieniaPuszki.ZmienTimeOut(_hid, Odbiornik.SearchingTimeOutWybudzanie_ms) != RezultatFunkcji.Powodzenie)
                    {
                        ErrorHandler();
                        return;
                    }



                    // Wakes only this receiver, not all of them as the search does.
                    if (znalezioneOdbiorniki[i].Wybudz(_hid) != RezultatFunkcji.Powodzenie)
                    {
                        ErrorHandler();
                        return;
                    }


                    if (FunkcjePuszki.UstawRejestryRadia(_hid, Odbiornik.konfiguracjaRadiaSerwisowa) != RezultatFunkcji.Powodzenie)
                    {
                        ErrorHandler();
                        return;
                    }


                    if (UstawieniaPuszki.ZmienTimeOut(_hid, Odbiornik.ReadingTimeOut_ms) != RezultatFunkcji.Powodzenie)
                    {
                        ErrorHandler();
                        return;
                    }


                    // If this read fails, the whole run ends as Unknown. A failed name read only
                    // skips the event.
                    if (znalezioneOdbiorniki[i].OdczytajNumerObiektuIWjazdu(_hid) != RezultatFunkcji.Powodzenie)
                    {
                        ErrorHandler();
                        return;
                    }
                    if (znalezioneOdbiorniki[i].OdczytajNazwe(_hid) == RezultatFunkcji.Powodzenie)
                    {
                        ReadNameOfOdbiornikEventHandler(znalezioneOdbiorniki[i], null);
                    }
                }

            }
            catch
            {
                ErrorCode = PoszukiwaczUrzadzenErrorCode.Unknown;
            }

            finally
            {
                FinishedEventHandler(this, null);
            }
        }
    }
}
