using Microsoft.Win32;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using UrzadzenieHID;
using VallaDor.Models;
using VallaDor.Views;
using WspolneKlasy;

namespace VallaDor.ViewModels
{
    /// <summary>
    /// Model widoku głównego okna: obiekty z wjazdami, odbiorniki (szukanie, konfiguracja, piloty, kopie pamięci)
    /// i piloty. NIP i klucz producenta, podane przy starcie, idą do każdego modelu, który ich potrzebuje.
    /// Zdarzenia modeli z ich wątków trafiają do list przez Dispatcher okna.
    /// </summary>
    public class MainViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// The same IDs are used for the programmer, the receiver search and every receiver
        /// connection.
        /// </summary>
        private const int VendorID = 0x04D8;
        private const int ProductID = 0x55AB;
        /// <summary>
        /// Kept next to the executable and overwritten in full on every change.
        /// </summary>
        private static readonly string PlikObiektow = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obiekty.json");

        /// <summary>
        /// Model events arrive on other threads, so list and UI updates are passed through this
        /// dispatcher.
        /// </summary>
        private readonly Dispatcher _Dispatcher;
        private readonly USBIsConnectedModel _USBIsConnectedModel;
        private PoszukiwaczUrzadzen _PoszukiwaczUrzadzen;

        public string NIP { get; private set; }
        public byte[] ManufacturerKey { get; private set; }

        private string _Komunikat = string.Empty;
        public string Komunikat { get { return _Komunikat; } set { SetProperty(ref _Komunikat, value); } }

        private string _UsbLabel = "Konfigurator niepodłączony";
        public string UsbLabel { get { return _UsbLabel; } set { SetProperty(ref _UsbLabel, value); } }

        #region Obiekty
        public ObservableCollection<Obiekt> ListaObiektow { get; private set; }

        private Obiekt _ListaObiektowSelectedItem;
        public Obiekt ListaObiektowSelectedItem { get { return _ListaObiektowSelectedItem; } set { SetProperty(ref _ListaObiektowSelectedItem, value); } }

        private Wjazd _ListaObiektowWjazdySelectedItem;
        public Wjazd ListaObiektowWjazdySelectedItem { get { return _ListaObiektowWjazdySelectedItem; } set { SetProperty(ref _ListaObiektowWjazdySelectedItem, value); } }

        public ICommand DodajObiektCommand { get; private set; }
        public void DodajObiekt_OnSubmit()
        {
            // GetNextNumber daje 0, gdy nie ma wolnego numeru
            ushort numer = Obiekt.GetNextNumber(ListaObiektow);
            if (numer == 0)
                return;
            // Wjazdy is created here so ObserwujObiekt can attach its handler to the collection.
            var obiekt = new Obiekt() { Numer = numer, Opis = string.Empty, Wjazdy = new ObservableCollection<Wjazd>() };
            // Observed before it is added. Add itself saves through the list's CollectionChanged,
            // and later edits save through these handlers.
            ObserwujObiekt(obiekt);
            ListaObiektow.Add(obiekt);
            // Selecting the new object lets the user go straight on to adding gates.
            ListaObiektowSelectedItem = obiekt;
        }

        public ICommand UsunObiektCommand { get; private set; }
        public void UsunObiekt_OnSubmit()
        {
            // Removal saves the file through the list's CollectionChanged handler.
            if (ListaObiektowSelectedItem != null)
                ListaObiektow.Remove(ListaObiektowSelectedItem);
        }

        public ICommand DodajWjazdCommand { get; private set; }
        public void DodajWjazd_OnSubmit()
        {
            if (ListaObiektowSelectedItem == null)
                return;
            // A result of 0 is treated as "no free gate number", as with objects.
            byte numer = Wjazd.GetNextNumber(ListaObiektowSelectedItem.Wjazdy);
            if (numer == 0)
                return;
            var wjazd = new Wjazd() { Numer = numer, Opis = string.Empty };
            // Adding fires the Wjazdy CollectionChanged handler. That handler subscribes to the
            // new gate and saves the file.
            ListaObiektowSelectedItem.Wjazdy.Add(wjazd);
            ListaObiektowWjazdySelectedItem = wjazd;
        }

        public ICommand UsunWjazdCommand { get; private set; }
        public void UsunWjazd_OnSubmit()
        {
            if (ListaObiektowSelectedItem != null && ListaObiektowWjazdySelectedItem != null)
                ListaObiektowSelectedItem.Wjazdy.Remove(ListaObiektowWjazdySelectedItem);
        }

        public ICommand DrukujObiektCommand { get; private set; }
        public void DrukujObiekt_OnSubmit()
        {
            string plik;
            // The save dialog opens only when an object is selected.
            if (ListaObiektowSelectedItem != null && (plik = WybierzPlikDoZapisu("PDF|*.pdf")) != null)
                PokazWynikPDF(new PDF_FilesGenerator().PrintToFile(plik, ListaObiektowSelectedItem, NIP));
        }

        public ICommand DrukujObiektyCommand { get; private set; }
        public void DrukujObiekty_OnSubmit()
        {
            string plik = WybierzPlikDoZapisu("PDF|*.pdf");
            if (plik != null)
                PokazWynikPDF(new PDF_FilesGenerator().PrintToFile(plik, ListaObiektow.ToList(), NIP));
        }

        /// <summary>
        /// Każda zmiana obiektu, jego opisu, wjazdów i ich opisów zapisuje listę do Obiekty.json
        /// </summary>
        private void ObserwujObiekt(Obiekt obiekt)
        {
            // Objects read from JSON can have a null Wjazdy; it is replaced so the subscriptions
            // below have a collection.
            if (obiekt.Wjazdy == null)
                obiekt.Wjazdy = new ObservableCollection<Wjazd>();
            // Any property change rewrites the whole file synchronously on the calling thread.
            obiekt.PropertyChanged += (s, e) => ZapiszObiekty();
            foreach (Wjazd wjazd in obiekt.Wjazdy)
                wjazd.PropertyChanged += (s, e) => ZapiszObiekty();
            obiekt.Wjazdy.CollectionChanged += (s, e) =>
            {
                // Only added items get a handler. Add and Replace both list the new gate in
                // NewItems.
                if (e.NewItems != null)
                    foreach (Wjazd wjazd in e.NewItems)
                        wjazd.PropertyChanged += (s2, e2) => ZapiszObiekty();
                ZapiszObiekty();
            };
        }

        private void ZapiszObiekty()
        {
            // The entire object list is serialised each time; there is no partial update.
            File.WriteAllText(PlikObiektow, JsonConvert.SerializeObject(ListaObiektow, Formatting.Indented));
        }
        #endregion

        #region Odbiorniki
        public ObservableCollection<Odbiornik> ListaOdbiornikow { get; private set; } = new ObservableCollection<Odbiornik>();

        private Odbiornik _WybranyOdbiornik;
        /// <summary>
        /// The shown version belonged to the previous receiver, so it is cleared on every change of
        /// selection.
        /// </summary>
        public Odbiornik WybranyOdbiornik { get { return _WybranyOdbiornik; } set { SetProperty(ref _WybranyOdbiornik, value); WersjaOdbiornika = string.Empty; } }

        private string _WersjaOdbiornika = string.Empty;
        public string WersjaOdbiornika { get { return _WersjaOdbiornika; } set { SetProperty(ref _WersjaOdbiornika, value); } }

        /// <summary>
        /// Must be four digits, or PolaczZOdbiornikiem refuses to connect.
        /// </summary>
        private string _Pin = "1234";
        public string Pin { get { return _Pin; } set { SetProperty(ref _Pin, value); } }

        private string _NowyPin = string.Empty;
        public string NowyPin { get { return _NowyPin; } set { SetProperty(ref _NowyPin, value); } }

        private bool _Szukanie;
        public bool Szukanie { get { return _Szukanie; } set { SetProperty(ref _Szukanie, value); } }

        public ICommand SzukajCommand { get; private set; }
        public void Szukaj_OnSubmit()
        {
            // A second search is ignored while one is running. Szukanie is cleared only from the
            // FinishedEventHandler below.
            if (Szukanie)
                return;
            var poszukiwacz = new PoszukiwaczUrzadzen(VendorID, ProductID) { NIP = ManufacturerKeyGenerator.ConvertNIPStringToBytes(NIP) };
            // Holds only this search's results for GetNames. ListaOdbiornikow keeps growing across
            // searches.
            var znalezione = new ObservableCollection<Odbiornik>();
            bool szukanieSkonczone = false;
            // Raised on the searcher's thread; the bound collections are changed only through the
            // dispatcher.
            poszukiwacz.FoundNewOdbiornikEventHandler += (s, e) => _Dispatcher.BeginInvoke((Action)(() =>
            {
                znalezione.Add((Odbiornik)s);
                DodajOdbiornik((Odbiornik)s);
            }));
            poszukiwacz.ReadNameOfOdbiornikEventHandler += (s, e) => Komunikat = "Odczytano nazwę odbiornika " + ((Odbiornik)s).ID;
            // Pierwsze zakończenie to koniec szukania, po nim GetNames czyta nazwy i kończy się drugi raz
            poszukiwacz.FinishedEventHandler += (s, e) => _Dispatcher.BeginInvoke((Action)(() =>
            {
                // If there was an error or nothing was found, the search ends at the first finish.
                // Otherwise Szukanie stays true until GetNames finishes. For example, with 3
                // receivers and no error, the second finish reaches the else branch and clears
                // Szukanie.
                if (!szukanieSkonczone && poszukiwacz.ErrorCode == PoszukiwaczUrzadzenErrorCode.None && znalezione.Count > 0)
                    poszukiwacz.GetNames(znalezione);
                else
                    Szukanie = false;
                if (!szukanieSkonczone)
                    Komunikat = "Szukanie: " + TekstBledu(poszukiwacz.ErrorCode) + ", znalezione odbiorniki: " + znalezione.Count;
                else if (poszukiwacz.ErrorCode != PoszukiwaczUrzadzenErrorCode.None)
                    Komunikat = "Odczyt nazw odbiorników: " + TekstBledu(poszukiwacz.ErrorCode);
                szukanieSkonczone = true;
            }));
            // Kept so StopSzukania_OnSubmit can stop the most recent search.
            _PoszukiwaczUrzadzen = poszukiwacz;
            Szukanie = true;
            Komunikat = "Szukanie odbiorników...";
            // Started only after all handlers are attached, so no event is missed.
            poszukiwacz.Start();
        }

        public ICommand StopSzukaniaCommand { get; private set; }
        public void StopSzukania_OnSubmit()
        {
            if (_PoszukiwaczUrzadzen != null)
                _PoszukiwaczUrzadzen.Stop();
        }

        public ICommand IdentyfikujCommand { get; private set; }
        public void Identyfikuj_OnSubmit()
        {
            // The dialog gets a snapshot of the list; a non-null sender becomes the selected
            // receiver.
            new IdentificationView((s, e) => { if (s != null) WybranyOdbiornik = (Odbiornik)s; }, ListaOdbiornikow.ToList()).ShowDialog();
        }

        public ICommand NowyCommand { get; private set; }
        public void Nowy_OnSubmit()
        {
            DodajOdbiornik(new Odbiornik());
        }

        public ICommand ZapiszCommand { get; private set; }
        public void Zapisz_OnSubmit()
        {
            string plik;
            if (WybranyOdbiornik != null && (plik = WybierzPlikDoZapisu("Konfiguracja odbiornika|*.json")) != null)
                File.WriteAllText(plik, JsonConvert.SerializeObject(WybranyOdbiornik, Formatting.Indented));
        }

        public ICommand OtworzCommand { get; private set; }
        public void Otworz_OnSubmit()
        {
            string plik = WybierzPlikDoOdczytu("Konfiguracja odbiornika|*.json");
            if (plik == null)
                return;
            Odbiornik odbiornik = JsonConvert.DeserializeObject<Odbiornik>(File.ReadAllText(plik));
            odbiornik.Virtual = true;
            // DodajOdbiornik replaces any key and NIP read from the file with this session's
            // values.
            DodajOdbiornik(odbiornik);
        }

        public ICommand WyczyscWybranyCommand { get; private set; }
        public void WyczyscWybrany_OnSubmit()
        {
            // With nothing selected, Remove(null) finds no item and the list is unchanged.
            ListaOdbiornikow.Remove(WybranyOdbiornik);
        }

        public ICommand WyczyscCommand { get; private set; }
        public void Wyczysc_OnSubmit()
        {
            ListaOdbiornikow.Clear();
        }

        public ICommand KopiaOdbiornikaCommand { get; private set; }
        public void KopiaOdbiornika_OnSubmit()
        {
            Odbiornik odbiornik = WybranyOdbiornik;
            string plik = WybierzPlikDoZapisu("Kopia pamięci odbiornika|*.bin");
            if (odbiornik == null || plik == null)
                return;
            PracaZOknemPostepu(odbiornik, "Kopia pamięci odbiornika", (puszka, postep, zamknij) =>
            {
                byte[] flash, eeprom;
                // Runs on the worker thread from PracaZOknemPostepu, so the file write and
                // Komunikat happen off the UI thread.
                RezultatFunkcji wynik = odbiornik.WczytajKopieOdbiornika(puszka, out flash, out eeprom, postep, zamknij);
                // Plik kopii: 256 bajtów EEPROM, po nich pamięć flash
                if (wynik == RezultatFunkcji.Powodzenie)
                    File.WriteAllBytes(plik, eeprom.Concat(flash).ToArray());
                Komunikat = "Kopia pamięci odbiornika: " + TekstRezultatu(wynik);
            });
        }

        public ICommand PrzywrocKopieOdbiornikaCommand { get; private set; }
        public void PrzywrocKopieOdbiornika_OnSubmit()
        {
            Odbiornik odbiornik = WybranyOdbiornik;
            string plik = WybierzPlikDoOdczytu("Kopia pamięci odbiornika|*.bin");
            if (odbiornik == null || plik == null)
                return;
            // The file is read in full on the UI thread. The first 256 bytes are EEPROM and the
            // rest is flash, the same layout KopiaOdbiornika writes. A 256+N byte file gives N
            // bytes of flash, and a file shorter than 256 bytes gives empty flash and a short
            // EEPROM.
            byte[] kopia = File.ReadAllBytes(plik);
            PracaZOknemPostepu(odbiornik, "Przywracanie pamięci odbiornika", (puszka, postep, zamknij) =>
                odbiornik.ZapiszKopieOdbiornika(puszka, kopia.Skip(256).ToArray(), kopia.Take(256).ToArray(), postep, zamknij,
                    (s, e) => Komunikat = "Przywracanie pamięci odbiornika: " + ((bool)s ? "pomyślnie" : "błąd")));
        }

        /// <summary>
        /// Okno postępu i wątek pracy na obudzonym odbiorniku; okno zamyka praca, a bez połączenia z odbiornikiem ten wątek
        /// </summary>
        private void PracaZOknemPostepu(Odbiornik odbiornik, string tekst, Action<HumanInterfaceDevice, EventHandler, EventHandler> praca)
        {
            EventHandler postep, zamknij;
            // The window is shown on the UI thread before the worker starts, so postep and zamknij
            // exist when the work needs them.
            new ProgressBarBoxView(tekst + " " + odbiornik.ID, 100, out postep, out zamknij).Show();
            // A foreground thread, so the process stays alive until the work ends.
            new Thread(() =>
            {
                HumanInterfaceDevice puszka = PolaczZOdbiornikiem(odbiornik);
                if (puszka == null)
                    _Dispatcher.BeginInvoke(zamknij, null, null);
                else
                    praca(puszka, postep, zamknij);
            }).Start();
        }

        /// <summary>
        /// Każdy odbiornik na liście dostaje klucz i NIP producenta, które zapisuje Przeslij
        /// </summary>
        private void DodajOdbiornik(Odbiornik odbiornik)
        {
            // Every receiver added by search, New or Open passes through here, so all carry this
            // session's key and NIP.
            odbiornik.ManufacturerKey = ManufacturerKey;
            odbiornik.ManufacturerNIP = ManufacturerKeyGenerator.ConvertNIPStringToBytes(NIP);
            ListaOdbiornikow.Add(odbiornik);
            // Selecting it also clears WersjaOdbiornika through the setter.
            WybranyOdbiornik = odbiornik;
        }

        /// <summary>
        /// Budzi odbiornik i podaje mu PIN; zwraca połączenie z puszką albo null, gdy odbiornik nie odpowiada lub
        /// nie przyjmuje PIN-u
        /// </summary>
        private HumanInterfaceDevice PolaczZOdbiornikiem(Odbiornik odbiornik)
        {
            byte[] pin = CyfryPinu(Pin);
            if (pin == null)
            {
                Komunikat = "PIN to cztery cyfry";
                return null;
            }
            // Precondition: odbiornik.PIN has room for 4 bytes from index 0.
            pin.CopyTo(odbiornik.PIN, 0);
            HumanInterfaceDevice puszka = new HumanInterfaceDevice(VendorID, ProductID);
            // The receiver is woken first; Connect is tried only if waking succeeded.
            if (!new Odpytywacz().PobudzUrzadzenie(odbiornik) || !puszka.Connect())
            {
                Komunikat = "Odbiornik " + odbiornik.ID + " nie odpowiada";
                return null;
            }
            // On success the caller owns the returned connection and must dispose it.
            if (!odbiornik.SprawdzPin(puszka))
            {
                Komunikat = "Odbiornik " + odbiornik.ID + " nie przyjął PIN-u";
                puszka.Dispose();
                return null;
            }
            return puszka;
        }

        private static byte[] CyfryPinu(string pin)
        {
            if (pin == null || pin.Length != 4 || !pin.All(char.IsDigit))
                return null;
            // Each character becomes its digit value, so "1234" gives {1, 2, 3, 4}.
            return pin.Select(c => (byte)(c - '0')).ToArray();
        }
        #endregion

        #region Konfiguracja odbiornika
        public ICommand WybierzObiektOdbiornikaCommand { get; private set; }
        public void WybierzObiektOdbiornika_OnSubmit()
        {
            Odbiornik odbiornik = WybranyOdbiornik;
            if (odbiornik == null)
                return;
            // The receiver's object is swapped for the same-numbered list item, so the dialog can
            // preselect it.
            Obiekt obiekt = odbiornik.Wjazd.Obiekt == null ? null : ListaObiektow.FirstOrDefault(o => o.Numer == odbiornik.Wjazd.Obiekt.Numer);
            // Pusta lista obiektów: obiekt odbiornika zostaje, wpisuje się tylko numer wjazdu
            if (ListaObiektow.Count == 0)
                new WpiszNrWjazduView((s, e) => { if (s != null) odbiornik.Wjazd.Wjazd = (Wjazd)s; }).ShowDialog();
            else
                new SelectObiektView((s, e) =>
                {
                    if (s == null)
                        return;
                    // The dialog result replaces both the object and the gate of the receiver.
                    odbiornik.Wjazd.Obiekt = ((Przycisk_Wjazd)s).Obiekt;
                    odbiornik.Wjazd.Wjazd = ((Przycisk_Wjazd)s).Wjazd;
                }, ListaObiektow, obiekt, obiekt == null ? null : obiekt.Wjazdy.FirstOrDefault(w => w.Numer == odbiornik.Wjazd.Wjazd.Numer)).ShowDialog();
        }

        public ICommand OdczytajDaneOdbiornikaCommand { get; private set; }
        public void OdczytajDaneOdbiornika_OnSubmit()
        {
            Odbiornik odbiornik = WybranyOdbiornik;
            HumanInterfaceDevice puszka;
            // No connection is attempted without a selected receiver.
            if (odbiornik == null || (puszka = PolaczZOdbiornikiem(odbiornik)) == null)
                return;
            byte[] wersja;
            // Each read runs only if the previous one succeeded, so wynik holds the first failure.
            RezultatFunkcji wynik = odbiornik.Wczytaj(puszka);
            if (wynik == RezultatFunkcji.Powodzenie)
                wynik = odbiornik.WczytajKonfiguracjeKalendarza(puszka);
            if (wynik == RezultatFunkcji.Powodzenie && (wynik = odbiornik.SprawdzWersjeOdbiornika(puszka, out wersja)) == RezultatFunkcji.Powodzenie)
                WersjaOdbiornika = wersja[0] + "." + wersja[1];
            // The connection is released whatever the outcome.
            puszka.Dispose();
            Komunikat = "Odczyt danych odbiornika: " + TekstRezultatu(wynik);
        }

        public ICommand PrzeslijDaneOdbiornikaCommand { get; private set; }
        public void PrzeslijDaneOdbiornika_OnSubmit()
        {
            Odbiornik odbiornik = WybranyOdbiornik;
            byte[] nowyPin = CyfryPinu(NowyPin);
            HumanInterfaceDevice puszka;
            // An empty NowyPin keeps the current PIN; anything else must be exactly four digits.
            if (odbiornik == null || (NowyPin != string.Empty && nowyPin == null))
            {
                Komunikat = "Nowy PIN to cztery cyfry";
                return;
            }
            if ((puszka = PolaczZOdbiornikiem(odbiornik)) == null)
                return;
            // NIP is checked first, and each later write runs only if every step before it
            // succeeded.
            RezultatFunkcji wynik = odbiornik.SprawdzNIP(puszka, NIP);
            if (wynik == RezultatFunkcji.Powodzenie)
                wynik = odbiornik.Przeslij(puszka);
            // The name is written only when a new one was entered.
            if (wynik == RezultatFunkcji.Powodzenie && odbiornik.NazwaNew != string.Empty)
                wynik = odbiornik.ZapiszNazwe(puszka);
            if (wynik == RezultatFunkcji.Powodzenie)
                wynik = odbiornik.PrzeslijKonfiguracjeKalendarza(puszka);
            if (wynik == RezultatFunkcji.Powodzenie && nowyPin != null)
            {
                // The PIN is changed last. Once it is accepted, Pin takes the new value so the
                // next connection uses it.
                nowyPin.CopyTo(odbiornik.PINnew, 0);
                if ((wynik = odbiornik.UstawPin(puszka)) == RezultatFunkcji.Powodzenie)
                {
                    Pin = NowyPin;
                    NowyPin = string.Empty;
                }
            }
            puszka.Dispose();
            Komunikat = "Przesłanie danych odbiornika: " + TekstRezultatu(wynik);
        }
        #endregion

        #region Piloty odbiornika
        private string _NowyOpisPilota = string.Empty;
        public string NowyOpisPilota { get { return _NowyOpisPilota; } set { SetProperty(ref _NowyOpisPilota, value); } }

        /// <summary>
        /// Parsed with byte.TryParse on use; "256", "" or letters make the command do nothing.
        /// </summary>
        private string _NowaGrupaPilota = "1";
        public string NowaGrupaPilota { get { return _NowaGrupaPilota; } set { SetProperty(ref _NowaGrupaPilota, value); } }

        public ICommand OdczytajPilotyOdbiornikaCommand { get; private set; }
        public void OdczytajPilotyOdbiornika_OnSubmit()
        {
            Odbiornik odbiornik = WybranyOdbiornik;
            if (odbiornik == null)
                return;
            Komunikat = "Odczyt pilotów odbiornika " + odbiornik.ID + "...";
            // The whole read runs on a worker thread, one receiver command per remote.
            new Thread(() =>
            {
                HumanInterfaceDevice puszka = PolaczZOdbiornikiem(odbiornik);
                if (puszka == null)
                    return;
                var piloty = new ObservableCollection<OdczytanyPilotOdbiornika>();
                OdczytanyPilotOdbiornika pilot;
                RezultatFunkcji wynik;
                while ((wynik = odbiornik.WczytajKolejnegoPilota(puszka, out pilot)) == RezultatFunkcji.Powodzenie)
                {
                    // Ordinals are 1-based, in the order the remotes are read.
                    pilot.LiczbaPorzadkowa = piloty.Count + 1;
                    piloty.Add(pilot);
                }
                puszka.Dispose();
                // The finished list is assigned in one step on the UI thread, so bindings never
                // see a half-filled list.
                _Dispatcher.BeginInvoke((Action)(() => odbiornik.ListaPilotow = piloty));
                // Lista kończy się pustym miejscem (Niepowodzenie); brak odpowiedzi przerywa odczyt
                Komunikat = wynik == RezultatFunkcji.Niepowodzenie ? "Odczytane piloty: " + piloty.Count : "Odczyt pilotów: " + TekstRezultatu(wynik);
            }).Start();
        }

        public ICommand UsunPilotaCommand { get; private set; }
        public void UsunPilota_OnSubmit()
        {
            // No local update is passed for deletion.
            WykonajNaPilocie("Usunięcie pilota", (odbiornik, puszka, pilot) => odbiornik.UsunPilota(puszka, pilot), null);
        }

        public ICommand ZmienOpisPilotaCommand { get; private set; }
        public void ZmienOpisPilota_OnSubmit()
        {
            // The description is copied now, so edits made while the command runs have no effect.
            string opis = NowyOpisPilota;
            WykonajNaPilocie("Zmiana opisu pilota", (odbiornik, puszka, pilot) => odbiornik.AktualizujOpisPilota(puszka, pilot, opis), pilot => pilot.Opis = opis);
        }

        public ICommand ZmienGrupePilotaCommand { get; private set; }
        public void ZmienGrupePilota_OnSubmit()
        {
            byte grupa;
            if (!byte.TryParse(NowaGrupaPilota, out grupa))
                return;
            // Runs only if the group parses as a byte, from 0 to 255.
            WykonajNaPilocie("Zmiana grupy pilota", (odbiornik, puszka, pilot) => odbiornik.AktualizujGrupePilota(puszka, pilot, grupa), null);
        }

        public ICommand ZmienBlokadePilotaCommand { get; private set; }
        public void ZmienBlokadePilota_OnSubmit()
        {
            // Sends the opposite of the current flag and, on success, flips the local flag to
            // match.
            WykonajNaPilocie("Blokada pilota", (odbiornik, puszka, pilot) => odbiornik.AktualizujBlokadePilota(puszka, pilot, !pilot.IsBlocked), pilot => pilot.IsBlocked = !pilot.IsBlocked);
        }

        public ICommand DrukujPilotyOdbiornikaCommand { get; private set; }
        public void DrukujPilotyOdbiornika_OnSubmit()
        {
            string plik;
            if (WybranyOdbiornik != null && WybranyOdbiornik.ListaPilotow != null && (plik = WybierzPlikDoZapisu("PDF|*.pdf")) != null)
                PokazWynikPDF(new PDF_FilesGenerator().PrintToFile(plik, WybranyOdbiornik.ListaPilotow.ToList(), WybranyOdbiornik));
        }

        /// <summary>
        /// Komenda odbiornika dla wybranego pilota; po powodzeniu poPowodzeniu zmienia pilota na liście
        /// </summary>
        private void WykonajNaPilocie(string nazwa, Func<Odbiornik, HumanInterfaceDevice, OdczytanyPilotOdbiornika, RezultatFunkcji> komenda, Action<OdczytanyPilotOdbiornika> poPowodzeniu)
        {
            Odbiornik odbiornik = WybranyOdbiornik;
            HumanInterfaceDevice puszka;
            // The selected remote must belong to the current list, so a selection left from an
            // older list is never acted on.
            if (odbiornik == null || odbiornik.ListaPilotow == null || !odbiornik.ListaPilotow.Contains(odbiornik.WybranyPilot))
                return;
            OdczytanyPilotOdbiornika pilot = odbiornik.WybranyPilot;
            if ((puszka = PolaczZOdbiornikiem(odbiornik)) == null)
                return;
            // Runs synchronously on the UI thread; the connection is released before the list is
            // updated.
            RezultatFunkcji wynik = komenda(odbiornik, puszka, pilot);
            puszka.Dispose();
            if (wynik == RezultatFunkcji.Powodzenie && poPowodzeniu != null)
                poPowodzeniu(pilot);
            Komunikat = nazwa + ": " + TekstRezultatu(wynik);
        }
        #endregion

        #region Pilot
        private TypPilotaEnum _TypPilota = TypPilotaEnum.ID;
        public TypPilotaEnum TypPilota { get { return _TypPilota; } set { SetProperty(ref _TypPilota, value); } }

        private PilotKlawiszeEnum _PilotKlawisze = PilotKlawiszeEnum._4g;
        public PilotKlawiszeEnum PilotKlawisze { get { return _PilotKlawisze; } set { SetProperty(ref _PilotKlawisze, value); } }

        private bool _DataWaznosciWlaczona;
        public bool DataWaznosciWlaczona { get { return _DataWaznosciWlaczona; } set { SetProperty(ref _DataWaznosciWlaczona, value); } }

        private DateTime _DataWaznosci = DateTime.Today.AddYears(1);
        public DateTime DataWaznosci { get { return _DataWaznosci; } set { SetProperty(ref _DataWaznosci, value); } }

        private bool _NowyPodpis;
        public bool NowyPodpis { get { return _NowyPodpis; } set { SetProperty(ref _NowyPodpis, value); } }

        /// <summary>
        /// Podpis odczytany z pilota; przy NowyPodpis przesłanie daje pilotowi nowy, losowy
        /// </summary>
        private Podpis _Podpis;
        public Podpis Podpis { get { return _Podpis; } set { SetProperty(ref _Podpis, value); } }

        private bool _OpisWlaczony;
        public bool OpisWlaczony { get { return _OpisWlaczony; } set { SetProperty(ref _OpisWlaczony, value); } }

        private string _OpisPilota = string.Empty;
        public string OpisPilota { get { return _OpisPilota; } set { SetProperty(ref _OpisPilota, value); } }

        private ObservableCollection<AkcjaPrzycisku> _AkcjePilota = new ObservableCollection<AkcjaPrzycisku>();
        public ObservableCollection<AkcjaPrzycisku> AkcjePilota { get { return _AkcjePilota; } set { SetProperty(ref _AkcjePilota, value); } }

        private AkcjaPrzycisku _WybranaAkcja;
        public AkcjaPrzycisku WybranaAkcja { get { return _WybranaAkcja; } set { SetProperty(ref _WybranaAkcja, value); } }

        public ICommand DodajAkcjeCommand { get; private set; }
        public void DodajAkcje_OnSubmit()
        {
            // Adding is refused once the list is full. Sending allows exactly the maximum, so with
            // a limit of 4, four actions are sent but a fifth cannot be added.
            if (AkcjePilota.Count >= MaksymalnaLiczbaAkcji())
            {
                Komunikat = "Pilot tego typu ma najwyżej " + MaksymalnaLiczbaAkcji() + " akcji";
                return;
            }
            // A null sender means the dialog was cancelled and nothing is added.
            EventHandler wynik = (s, e) => { if (s != null) AkcjePilota.Add((AkcjaPrzycisku)s); };
            switch (TypPilota)
            {
                case TypPilotaEnum.ID: new DodajAkcje_IDView(wynik, ListaObiektow, PilotKlawisze).ShowDialog(); break;
                case TypPilotaEnum.Serwisowy: new DodajAkcje_SerwisowyView(wynik, PilotKlawisze).ShowDialog(); break;
                case TypPilotaEnum.BlokujacyPilota: new DodajAkcje_BlokujacyView(wynik, ListaObiektow, PilotKlawisze).ShowDialog(); break;
                case TypPilotaEnum.BlokujacyKalendarz: new DodajAkcje_BlokujacyKalendarzView(wynik, ListaObiektow, PilotKlawisze).ShowDialog(); break;
            }
        }

        public ICommand EdytujAkcjeCommand { get; private set; }
        public void EdytujAkcje_OnSubmit()
        {
            AkcjaPrzycisku akcja = WybranaAkcja;
            if (akcja == null)
                return;
            // Matched to list items first, so the dialog can preselect the object and gate.
            DopasujDoListyObiektow(akcja);
            // The action is captured before the dialog, and its current position is replaced by
            // the result.
            EventHandler wynik = (s, e) => { if (s != null) AkcjePilota[AkcjePilota.IndexOf(akcja)] = (AkcjaPrzycisku)s; };
            switch (TypPilota)
            {
                case TypPilotaEnum.ID: new DodajAkcje_IDView(wynik, ListaObiektow, PilotKlawisze, akcja.Obiekt, akcja.Wjazd, akcja.Klawisz).ShowDialog(); break;
                // The service dialog takes only the gate number.
                case TypPilotaEnum.Serwisowy: new DodajAkcje_SerwisowyView(wynik, PilotKlawisze, akcja.Wjazd.Numer, akcja.Klawisz).ShowDialog(); break;
                // An action without a signature opens with an empty one.
                case TypPilotaEnum.BlokujacyPilota: new DodajAkcje_BlokujacyView(wynik, ListaObiektow, PilotKlawisze, akcja.Obiekt, akcja.Wjazd, akcja.Klawisz, akcja.Funkcja_Blokuj_nOdblokuj, akcja.Podpis ?? new Podpis()).ShowDialog(); break;
                case TypPilotaEnum.BlokujacyKalendarz: new DodajAkcje_BlokujacyKalendarzView(wynik, ListaObiektow, PilotKlawisze, akcja.Obiekt, akcja.Wjazd, akcja.Klawisz, akcja.Funkcja_Blokuj_nOdblokuj).ShowDialog(); break;
            }
        }

        public ICommand UsunAkcjeCommand { get; private set; }
        public void UsunAkcje_OnSubmit()
        {
            AkcjePilota.Remove(WybranaAkcja);
        }

        public ICommand PrzeslijDoPilotaCommand { get; private set; }
        public void PrzeslijDoPilota_OnSubmit()
        {
            if (AkcjePilota.Count > MaksymalnaLiczbaAkcji())
            {
                Komunikat = "Pilot tego typu ma najwyżej " + MaksymalnaLiczbaAkcji() + " akcji";
                return;
            }
            if (NowyPodpis)
            {
                const string znaki = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                var losowy = new Random();
                // 16 random characters from A–Z and 0–9, stored as ASCII bytes. Podpis is replaced
                // before it is captured below, so the transmission and the archive entry share it.
                Podpis = new Podpis() { Bytes = Enumerable.Range(0, 16).Select(i => (byte)znaki[losowy.Next(znaki.Length)]).ToArray() };
            }
            // One timestamp serves both the transmission and the archive entry.
            DateTime dataSerii = DateTime.Now;
            DateTime? dataWaznosci = DataWaznosciWlaczona ? DataWaznosci : (DateTime?)null;
            byte[] podpis = Podpis != null ? Podpis.Bytes : null;
            string opis = OpisWlaczony ? OpisPilota : null;
            List<AkcjaPrzycisku> akcje = AkcjePilota.ToList();
            var transmisja = new TransmissionWithRemote(TypPilota, PilotKlawisze, dataSerii, dataWaznosci, podpis, opis, akcje, ManufacturerKey, NIP, VendorID, ProductID);
            // Numer seryjny pilota to bajty 1-4 jego obrazu EEPROM
            int adres;
            // The image is generated again with the same arguments, only to read the serial; it
            // must match what StartSending writes.
            byte[] serial = transmisja.GenerujDanePilota(out adres, TypPilota, PilotKlawisze, dataSerii, dataWaznosci, podpis, opis, akcje, ManufacturerKey, NIP).Skip(1).Take(4).ToArray();
            var wpis = new PilotData()
            {
                serial = serial,
                serialDate = dataSerii,
                typPilotaEnum = TypPilota,
                podpis = Podpis,
                opis = opis,
                dataWaznosci = dataWaznosci,
                obiekty_View = string.Join(", ", akcje.Select(a => a.Obiekt.Numer + "/" + a.Wjazd.Numer).Distinct()),
            };
            // The archive entry is added only after a successful transmission.
            Transmisja(transmisja, true, "Programowanie pilota", () => new PilotDataFile().Piloty.Add(wpis));
        }

        public ICommand OdczytajPilotaCommand { get; private set; }
        public void OdczytajPilota_OnSubmit()
        {
            var transmisja = new TransmissionWithRemote(NIP, VendorID, ProductID);
            Transmisja(transmisja, false, "Odczyt pilota", () =>
            {
                TypPilotaEnum typ;
                PilotKlawiszeEnum klawisze;
                DateTime? dataWaznosci;
                Podpis podpis;
                string opis;
                ObservableCollection<AkcjaPrzycisku> akcje;
                transmisja.GetReceivedValues(out typ, out klawisze, out dataWaznosci, out podpis, out opis, out akcje);
                // Matched before AkcjePilota is replaced, so the list shows the list's own objects
                // and gates.
                foreach (AkcjaPrzycisku akcja in akcje)
                    DopasujDoListyObiektow(akcja);
                TypPilota = typ;
                PilotKlawisze = klawisze;
                DataWaznosciWlaczona = dataWaznosci.HasValue;
                if (dataWaznosci.HasValue)
                    DataWaznosci = dataWaznosci.Value;
                Podpis = podpis;
                // Cleared so a resend keeps the signature just read, instead of generating a new
                // one.
                NowyPodpis = false;
                // An empty description means the description is switched off.
                OpisWlaczony = opis != string.Empty;
                OpisPilota = opis;
                AkcjePilota = akcje;
            });
        }

        public ICommand AktualizujDateWaznosciPilotaCommand { get; private set; }
        public void AktualizujDateWaznosciPilota_OnSubmit()
        {
            // The archive is reloaded when the dialog reports back.
            new AktualizujDateWaznosciView((s, e) => OdswiezArchiwum(), NIP).ShowDialog();
        }

        public ICommand SkasujDateWaznosciPilotaCommand { get; private set; }
        public void SkasujDateWaznosciPilota_OnSubmit()
        {
            var transmisja = new TransmissionWithRemote(null, NIP, VendorID, ProductID);
            // Uses the serial read from the remote during this transmission.
            Transmisja(transmisja, true, "Kasowanie daty ważności pilota", () => new PilotDataFile().UpdateRemote(transmisja.OdczytanySerialPilota, null));
        }

        /// <summary>
        /// Wysyła albo odczytuje pilota z programatora z oknem postępu; po powodzeniu wykonuje poPowodzeniu w wątku okna
        /// i odświeża archiwum, po błędzie pokazuje jego kod
        /// </summary>
        private void Transmisja(TransmissionWithRemote transmisja, bool wysylanie, string nazwa, Action poPowodzeniu)
        {
            EventHandler postep, zamknij;
            new ProgressBarBoxView(nazwa, 100, out postep, out zamknij).Show();
            // Handlers are attached before the transmission starts, and every window update goes
            // through the dispatcher.
            transmisja.UpdateProgressBarEventHandler += (s, e) => _Dispatcher.BeginInvoke(postep, s, e);
            transmisja.CloseProgressBarEventHandler += (s, e) => _Dispatcher.BeginInvoke(zamknij, s, e);
            transmisja.FinishedEventHandler += (s, e) => _Dispatcher.BeginInvoke((Action)(() =>
            {
                if (transmisja.OperacjaZakonczonaPomyslnie)
                {
                    // Runs before the archive is reloaded, so an entry added here is visible at
                    // once.
                    poPowodzeniu();
                    OdswiezArchiwum();
                }
                Komunikat = nazwa + ": " + (transmisja.OperacjaZakonczonaPomyslnie ? "pomyślnie" : TekstBledu(transmisja.ErrorCode));
            }));
            if (wysylanie)
                transmisja.StartSending();
            else
                transmisja.StartReceiving();
        }

        /// <summary>
        /// ID and service remotes share the default limit.
        /// </summary>
        private int MaksymalnaLiczbaAkcji()
        {
            switch (TypPilota)
            {
                case TypPilotaEnum.BlokujacyPilota: return AkcjaPrzycisku.MaksymalnaLiczbaAkcji_BlokujacyPiloty;
                case TypPilotaEnum.BlokujacyKalendarz: return AkcjaPrzycisku.MaksymalnaLiczbaAkcji_BlokujacyKalendarz;
                default: return AkcjaPrzycisku.MaksymalnaLiczbaAkcji_ID_Serwisowy;
            }
        }

        /// <summary>
        /// Obiekt i wjazd akcji jako pozycje listy obiektów, gdy tam są, żeby okna akcji je zaznaczały i pokazywały opisy
        /// </summary>
        private void DopasujDoListyObiektow(AkcjaPrzycisku akcja)
        {
            // An object missing from the list leaves the action unchanged. A gate missing from the
            // matched object keeps the action's own Wjazd.
            Obiekt obiekt = ListaObiektow.FirstOrDefault(o => o.Numer == akcja.Obiekt.Numer);
            if (obiekt == null)
                return;
            akcja.Obiekt = obiekt;
            akcja.Wjazd = obiekt.Wjazdy.FirstOrDefault(w => w.Numer == akcja.Wjazd.Numer) ?? akcja.Wjazd;
        }
        #endregion

        #region Archiwum pilotów
        private ObservableCollection<PilotData> _ArchiwumPilotow;
        public ObservableCollection<PilotData> ArchiwumPilotow { get { return _ArchiwumPilotow; } set { SetProperty(ref _ArchiwumPilotow, value); } }

        private ObservableCollection<LogData> _Historia;
        public ObservableCollection<LogData> Historia { get { return _Historia; } set { SetProperty(ref _Historia, value); } }

        public ICommand DrukujHistorieCommand { get; private set; }
        public void DrukujHistorie_OnSubmit()
        {
            string plik = WybierzPlikDoZapisu("PDF|*.pdf");
            if (plik != null)
                PokazWynikPDF(new PDF_FilesGenerator().PrintToFile(plik, Historia.ToList()));
        }

        public ICommand DrukujPilotyWjazduCommand { get; private set; }
        public void DrukujPilotyWjazdu_OnSubmit()
        {
            Przycisk_Wjazd wybrany = null;
            // ShowDialog blocks, so wybrany is already set by the callback when the next line
            // runs.
            new SelectObiektView((s, e) => wybrany = s as Przycisk_Wjazd, ListaObiektow).ShowDialog();
            string plik;
            if (wybrany == null || (plik = WybierzPlikDoZapisu("PDF|*.pdf")) == null)
                return;
            string wjazd = wybrany.Obiekt.Numer + "/" + wybrany.Wjazd.Numer;
            // Pairs are split on commas and trimmed, then compared whole, so "3/1" does not match
            // "13/1".
            var piloty = new ObservableCollection<PilotData>(ArchiwumPilotow.Where(p => p.obiekty_View != null && p.obiekty_View.Split(',').Select(o => o.Trim()).Contains(wjazd)));
            PokazWynikPDF(new PDF_FilesGenerator().PrintToFile(plik, piloty, NIP, wybrany.Obiekt, wybrany.Wjazd));
        }

        /// <summary>
        /// Archiwum i historię zapisują też inne okna (data ważności), więc po każdej operacji są czytane od nowa
        /// </summary>
        private void OdswiezArchiwum()
        {
            ArchiwumPilotow = new PilotDataFile().Piloty;
            Historia = new LogDataFile().Logi;
        }
        #endregion

        #region Pliki i teksty
        private static string WybierzPlikDoZapisu(string filtr)
        {
            var okno = new SaveFileDialog() { Filter = filtr };
            // ShowDialog returns bool?; both false and null count as cancel and give null.
            return okno.ShowDialog() == true ? okno.FileName : null;
        }

        private static string WybierzPlikDoOdczytu(string filtr)
        {
            var okno = new OpenFileDialog() { Filter = filtr };
            return okno.ShowDialog() == true ? okno.FileName : null;
        }

        private void PokazWynikPDF(bool wynik)
        {
            Komunikat = wynik ? "Zapisano plik PDF" : "Nie udało się zapisać pliku PDF";
        }

        private static string TekstRezultatu(RezultatFunkcji wynik)
        {
            switch (wynik)
            {
                case RezultatFunkcji.Powodzenie: return "pomyślnie";
                case RezultatFunkcji.Niepowodzenie: return "błąd";
                case RezultatFunkcji.BrakOdpowiedziPuszki: return "brak odpowiedzi";
                // Other results are shown by their enum name.
                default: return wynik.ToString();
            }
        }

        private static string TekstBledu(PoszukiwaczUrzadzenErrorCode kod)
        {
            switch (kod)
            {
                case PoszukiwaczUrzadzenErrorCode.None: return "zakończone";
                case PoszukiwaczUrzadzenErrorCode.ProgrammerError: return "problem z konfiguratorem";
                default: return "nieznany błąd";
            }
        }

        private static string TekstBledu(TransmitionWithPilotErrorCode kod)
        {
            switch (kod)
            {
                case TransmitionWithPilotErrorCode.NoPilotDetected: return "nie wykryto pilota";
                case TransmitionWithPilotErrorCode.DataTransmitionError: return "błąd przesyłania danych";
                case TransmitionWithPilotErrorCode.ProgrammerError: return "problem z konfiguratorem";
                case TransmitionWithPilotErrorCode.NotYourNIP: return "pilot zaprogramowany innym numerem NIP";
                case TransmitionWithPilotErrorCode.DifferentRemoteModel: return "inny model pilota";
                case TransmitionWithPilotErrorCode.PilotNieMaPodpisu: return "pilot nie ma podpisu";
                default: return "nieznany błąd";
            }
        }
        #endregion

        public MainViewModel(Dispatcher dispatcher, string NIP, byte[] manufacturerKey)
        {
            _Dispatcher = dispatcher;
            this.NIP = NIP;
            ManufacturerKey = manufacturerKey;

            // A missing file starts an empty list.
            ListaObiektow = File.Exists(PlikObiektow) ? JsonConvert.DeserializeObject<ObservableCollection<Obiekt>>(File.ReadAllText(PlikObiektow)) : new ObservableCollection<Obiekt>();
            // Handlers are attached only after loading, so reading the file does not trigger a
            // save.
            foreach (Obiekt obiekt in ListaObiektow)
                ObserwujObiekt(obiekt);
            // Adding or removing objects saves the file as well.
            ListaObiektow.CollectionChanged += (s, e) => ZapiszObiekty();

            OdswiezArchiwum();

            _USBIsConnectedModel = new USBIsConnectedModel(VendorID, ProductID);
            _USBIsConnectedModel.UpdateEventHandler += (s, e) => UsbLabel = _USBIsConnectedModel.IsConnected ? "Konfigurator podłączony" : "Konfigurator niepodłączony";

            DodajObiektCommand = new DelegateCommand(DodajObiekt_OnSubmit, () => true);
            UsunObiektCommand = new DelegateCommand(UsunObiekt_OnSubmit, () => true);
            DodajWjazdCommand = new DelegateCommand(DodajWjazd_OnSubmit, () => true);
            UsunWjazdCommand = new DelegateCommand(UsunWjazd_OnSubmit, () => true);
            DrukujObiektCommand = new DelegateCommand(DrukujObiekt_OnSubmit, () => true);
            DrukujObiektyCommand = new DelegateCommand(DrukujObiekty_OnSubmit, () => true);

            SzukajCommand = new DelegateCommand(Szukaj_OnSubmit, () => true);
            StopSzukaniaCommand = new DelegateCommand(StopSzukania_OnSubmit, () => true);
            IdentyfikujCommand = new DelegateCommand(Identyfikuj_OnSubmit, () => true);
            NowyCommand = new DelegateCommand(Nowy_OnSubmit, () => true);
            ZapiszCommand = new DelegateCommand(Zapisz_OnSubmit, () => true);
            OtworzCommand = new DelegateCommand(Otworz_OnSubmit, () => true);
            WyczyscWybranyCommand = new DelegateCommand(WyczyscWybrany_OnSubmit, () => true);
            WyczyscCommand = new DelegateCommand(Wyczysc_OnSubmit, () => true);
            KopiaOdbiornikaCommand = new DelegateCommand(KopiaOdbiornika_OnSubmit, () => true);
            PrzywrocKopieOdbiornikaCommand = new DelegateCommand(PrzywrocKopieOdbiornika_OnSubmit, () => true);

            WybierzObiektOdbiornikaCommand = new DelegateCommand(WybierzObiektOdbiornika_OnSubmit, () => true);
            OdczytajDaneOdbiornikaCommand = new DelegateCommand(OdczytajDaneOdbiornika_OnSubmit, () => true);
            PrzeslijDaneOdbiornikaCommand = new DelegateCommand(PrzeslijDaneOdbiornika_OnSubmit, () => true);

            OdczytajPilotyOdbiornikaCommand = new DelegateCommand(OdczytajPilotyOdbiornika_OnSubmit, () => true);
            UsunPilotaCommand = new DelegateCommand(UsunPilota_OnSubmit, () => true);
            ZmienOpisPilotaCommand = new DelegateCommand(ZmienOpisPilota_OnSubmit, () => true);
            ZmienGrupePilotaCommand = new DelegateCommand(ZmienGrupePilota_OnSubmit, () => true);
            ZmienBlokadePilotaCommand = new DelegateCommand(ZmienBlokadePilota_OnSubmit, () => true);
            DrukujPilotyOdbiornikaCommand = new DelegateCommand(DrukujPilotyOdbiornika_OnSubmit, () => true);

            DodajAkcjeCommand = new DelegateCommand(DodajAkcje_OnSubmit, () => true);
            EdytujAkcjeCommand = new DelegateCommand(EdytujAkcje_OnSubmit, () => true);
            UsunAkcjeCommand = new DelegateCommand(UsunAkcje_OnSubmit, () => true);
            PrzeslijDoPilotaCommand = new DelegateCommand(PrzeslijDoPilota_OnSubmit, () => true);
            OdczytajPilotaCommand = new DelegateCommand(OdczytajPilota_OnSubmit, () => true);
            AktualizujDateWaznosciPilotaCommand = new DelegateCommand(AktualizujDateWaznosciPilota_OnSubmit, () => true);
            SkasujDateWaznosciPilotaCommand = new DelegateCommand(SkasujDateWaznosciPilota_OnSubmit, () => true);

            DrukujHistorieCommand = new DelegateCommand(DrukujHistorie_OnSubmit, () => true);
            DrukujPilotyWjazduCommand = new DelegateCommand(DrukujPilotyWjazdu_OnSubmit, () => true);
        }

        public void Dispose()
        {
            // Only the USB watcher is released here.
            _USBIsConnectedModel.Dispose();
        }
    }
}
