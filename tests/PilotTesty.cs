using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using ObslugaPuszki;
using ObslugaPuszki.RejestryPuszki;
using VallaDor.Models;
using Xunit;

namespace Testy
{
    /// <summary>
    /// Programowanie i odczyt pilotów 27 MHz przez TransmissionWithRemote i atrapę (bootloader pilota z programatora).
    /// </summary>
    [Collection("Atrapa")]
    public class PilotTesty : IDisposable
    {
        private const string NIP = "1234567890";
        private readonly Atrapa atrapa;

        public PilotTesty(Atrapa atrapa)
        {
            this.atrapa = atrapa;
            // Each test starts with pilot "0101" on the programmer; tests that need another one
            // replace it themselves.
            atrapa.PolozNaProgramatorze("0101");
        }

        /// <summary>
        /// Odbiorniki rozmawiają na radiu serwisowym, a TransmissionWithRemote zostawia puszkę na 27 MHz
        /// </summary>
        public void Dispose()
        {
            UstawieniaPuszki.ZmienRadio(atrapa.Puszka, Radio.serwisowy);
        }

        private static TransmissionWithRemote Wykonaj(TransmissionWithRemote transmisja, bool wysylanie)
        {
            var koniec = new ManualResetEvent(false);
            // Subscribed before starting, so an end signalled right away is not missed.
            transmisja.CloseProgressBarEventHandler += (s, e) => koniec.Set();
            if (wysylanie)
                transmisja.StartSending();
            else
                transmisja.StartReceiving();
            // The transfer reports its end only through CloseProgressBarEventHandler; waiting at
            // most 60 s turns a hung transfer into a failed assertion instead of a stuck run.
            Assert.True(koniec.WaitOne(60000));
            return transmisja;
        }

        private static TransmissionWithRemote NowyPilot(PilotKlawiszeEnum klawisze)
        {
            var akcje = new List<AkcjaPrzycisku>
            {
                new AkcjaPrzycisku { Klawisz = WybranyKlawiszEnum._1, Obiekt = new Obiekt { Numer = 300 }, Wjazd = new Wjazd { Numer = 7 } },
                new AkcjaPrzycisku { Klawisz = WybranyKlawiszEnum._3, Obiekt = new Obiekt { Numer = 12 }, Wjazd = new Wjazd { Numer = 1 } },
            };
            // The name is 12 characters plus 4 NUL bytes, 16 in all; the read-back check expects
            // it shown as "Jan Kowalski".
            return new TransmissionWithRemote(TypPilotaEnum.ID, klawisze, DateTime.Today, new DateTime(2027, 5, 31),
                Encoding.ASCII.GetBytes("Jan Kowalski\0\0\0\0"), "Brama glowna", akcje, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, NIP, 0x04D8, 0x55AB);
        }

        private static string Odczytaj()
        {
            var odczyt = Wykonaj(new TransmissionWithRemote(NIP, 0x04D8, 0x55AB), false);
            Assert.True(odczyt.OperacjaZakonczonaPomyslnie, odczyt.ErrorCode.ToString());
            TypPilotaEnum typ;
            PilotKlawiszeEnum klawisze;
            DateTime? waznosc;
            Podpis podpis;
            string opis;
            ObservableCollection<AkcjaPrzycisku> akcje;
            odczyt.GetReceivedValues(out typ, out klawisze, out waznosc, out podpis, out opis, out akcje);
            // Fields are joined with "|" in this order, and a missing validity date leaves an
            // empty field, as in "255|255||". The expected strings in the tests depend on this
            // format.
            return string.Join("|", typ, klawisze, waznosc?.ToString("yyyy-MM-dd"), podpis.DisplayValue, opis,
                string.Join(",", akcje.Select(a => a.Klawisz + " " + a.Obiekt.Numer + "/" + a.Wjazd.Numer)));
        }

        [Fact]
        public void Nowy_pilot_zaprogramowany_oddaje_przy_odczycie_to_co_wyslano()
        {
            var wysylanie = Wykonaj(NowyPilot(PilotKlawiszeEnum._4g), true);

            Assert.True(wysylanie.OperacjaZakonczonaPomyslnie, wysylanie.ErrorCode.ToString());
            Assert.Equal("ID|_4g|2027-05-31|Jan Kowalski|Brama glowna|_1 300/7,_3 12/1", Odczytaj());
        }

        [Fact]
        public void Aktualizacja_daty_waznosci_zmienia_tylko_date()
        {
            Assert.True(Wykonaj(NowyPilot(PilotKlawiszeEnum._4g), true).OperacjaZakonczonaPomyslnie);
            string przed = Odczytaj();

            var aktualizacja = Wykonaj(new TransmissionWithRemote(new DateTime(2028, 1, 15), NIP, 0x04D8, 0x55AB), true);

            Assert.True(aktualizacja.OperacjaZakonczonaPomyslnie, aktualizacja.ErrorCode.ToString());
            // Only the date field may differ from the reading taken before the update.
            Assert.Equal(przed.Replace("2027-05-31", "2028-01-15"), Odczytaj());
        }

        [Fact]
        public void Pusty_pilot_z_FF_w_miejscu_NIP_daje_sie_odczytac_i_dostaje_date_waznosci()
        {
            atrapa.PolozNaProgramatorze("0202"); // pamięć skasowana (0xFF), także NIP
            // Erased memory reads back with type and keys as 255 and no validity date, yet the
            // read must still succeed.
            Assert.StartsWith("255|255||", Odczytaj());

            var aktualizacja = Wykonaj(new TransmissionWithRemote(new DateTime(2028, 1, 15), NIP, 0x04D8, 0x55AB), true);

            Assert.True(aktualizacja.OperacjaZakonczonaPomyslnie, aktualizacja.ErrorCode.ToString());
            Assert.StartsWith("255|255|2028-01-15|", Odczytaj());
        }

        [Fact]
        public void Bledy_inny_model_obcy_NIP_i_brak_pilota_na_programatorze()
        {
            atrapa.PolozNaProgramatorze("0202"); // 3 klawisze
            // A 3-key pilot must reject programming of a _4g layout.
            Assert.Equal(TransmitionWithPilotErrorCode.DifferentRemoteModel, Wykonaj(NowyPilot(PilotKlawiszeEnum._4g), true).ErrorCode);

            atrapa.PolozNaProgramatorze("0303"); // NIP innego instalatora
            Assert.Equal(TransmitionWithPilotErrorCode.NotYourNIP, Wykonaj(new TransmissionWithRemote(NIP, 0x04D8, 0x55AB), false).ErrorCode);

            atrapa.PolozNaProgramatorze("-");
            var brak = Wykonaj(new TransmissionWithRemote(NIP, 0x04D8, 0x55AB), false);
            // With "-" nothing lies on the programmer, so the read must fail with NoPilotDetected.
            Assert.Equal(TransmitionWithPilotErrorCode.NoPilotDetected, brak.ErrorCode);
            Assert.False(brak.OperacjaZakonczonaPomyslnie);
        }
    }
}
