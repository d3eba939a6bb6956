using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using ObslugaUrzadzenia;
using VallaDor.Models;
using WspolneKlasy;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Testy
{
    /// <summary>
    /// Testy w kolejności nazw: szukanie (B) budzi wszystkie odbiorniki, więc test budzenia (A) idzie przed nim,
    /// a C korzysta z odbiornika obudzonego przez B.
    /// </summary>
    public class WgNazwy : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testy) where T : ITestCase
        {
            return testy.OrderBy(t => t.TestMethod.Method.Name);
        }
    }

    [Collection("Atrapa")]
    [TestCaseOrderer("Testy.WgNazwy", "Testy")]
    public class OdbiornikTesty
    {
        private readonly Atrapa atrapa;

        public OdbiornikTesty(Atrapa atrapa)
        {
            this.atrapa = atrapa;
        }

        [Fact]
        public void A_Spiacy_odbiornik_odpowiada_dopiero_po_ramce_budzacej()
        {
            var odbiornik = new Odbiornik(new byte[] { 0x0A, 0x0B, 0x0C, 0x0E }, Encoding.UTF8.GetBytes("Szlaban"));
            Assert.Equal(RezultatFunkcji.BrakOdpowiedziPuszki, FunkcjeUrzadzenia.OdezwijSie(atrapa.Puszka, Odbiornik.Klasa, odbiornik.ID_Byte));
            int otwarte = OtwarteWezlyPuszki();

            Assert.True(new Odpytywacz().PobudzUrzadzenie(odbiornik));
            Assert.Equal(otwarte, OtwarteWezlyPuszki()); // połączenie z puszką zamknięte po budzeniu
        }

        /// <summary>
        /// Ile razy ten proces ma otwarty węzeł hidraw puszki atrapy
        /// </summary>
        private static int OtwarteWezlyPuszki()
        {
            var ls = Process.Start(new ProcessStartInfo("sh", "-c \"ls -l /proc/" + Process.GetCurrentProcess().Id + "/fd | grep -c hidraw0\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            string wynik = ls.StandardOutput.ReadToEnd();
            ls.WaitForExit();
            return int.Parse(wynik.Trim());
        }

        [Fact]
        public void B_PoszukiwaczUrzadzen_znajduje_odbiorniki_z_naszym_pustym_albo_FF_NIP_a_nie_z_obcym()
        {
            var znalezione = new List<string>();
            var koniec = new ManualResetEvent(false);
            var poszukiwacz = new PoszukiwaczUrzadzen(0x04D8, 0x55AB) { NIP = ManufacturerKeyGenerator.ConvertNIPStringToBytes("1234567890") };
            poszukiwacz.FoundNewOdbiornikEventHandler += (s, e) => znalezione.Add(((Odbiornik)s).ID);
            poszukiwacz.FinishedEventHandler += (s, e) => koniec.Set();

            poszukiwacz.Start();

            Assert.True(koniec.WaitOne(120000));
            Assert.Equal(PoszukiwaczUrzadzenErrorCode.None, poszukiwacz.ErrorCode);
            Assert.Equal(new[] { "0A-0B-0C-0E", "0A-0B-0C-0F", "0A-0B-0C-10" }, znalezione.OrderBy(id => id));

            // odczyt nazw, gdy jeden z odbiorników już nie odpowiada, kończy się błędem
            var nazwy = new List<string>();
            poszukiwacz.ReadNameOfOdbiornikEventHandler += (s, e) => nazwy.Add(((Odbiornik)s).Nazwa.Trim());
            koniec.Reset();
            poszukiwacz.GetNames(new ObservableCollection<Odbiornik> { new Odbiornik(new byte[] { 0x0A, 0x0B, 0x0C, 0x10 }, new byte[0]), new Odbiornik(new byte[] { 9, 9, 9, 9 }, new byte[0]) });
            Assert.True(koniec.WaitOne(60000));
            Assert.Equal(new[] { "Furtka" }, nazwy);
            Assert.Equal(PoszukiwaczUrzadzenErrorCode.Unknown, poszukiwacz.ErrorCode);
        }

        [Fact]
        public void C_Przeslij_i_ZapiszNazwe_zapisuja_wjazd_i_nazwe_ktore_odbiornik_oddaje()
        {
            byte[] id = { 0x0A, 0x0B, 0x0C, 0x0F };
            var odbiornik = new Odbiornik(id, new byte[0]) { NazwaNew = "Brama wschodnia" };
            odbiornik.Wjazd.Obiekt = new Obiekt { Numer = 300 };
            odbiornik.Wjazd.Wjazd = new Wjazd { Numer = 7 };
            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.Przeslij(atrapa.Puszka));
            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.ZapiszNazwe(atrapa.Puszka));

            var odczytany = new Odbiornik(id, new byte[0]);
            Assert.Equal(RezultatFunkcji.Powodzenie, odczytany.OdczytajNumerObiektuIWjazdu(atrapa.Puszka));
            Assert.Equal(RezultatFunkcji.Powodzenie, odczytany.OdczytajNazwe(atrapa.Puszka));
            Assert.Equal("300/7 Brama wschodnia     ", odczytany.Wjazd.Obiekt.Numer + "/" + odczytany.Wjazd.Wjazd.Numer + " " + odczytany.Nazwa);

            // nazwa z polskimi literami (20 znaków, 23 bajty) skrócona do 20 bajtów
            odbiornik.NazwaNew = "Żółta brama ogrodowa";
            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.ZapiszNazwe(atrapa.Puszka));
            Assert.Equal(RezultatFunkcji.Powodzenie, odczytany.OdczytajNazwe(atrapa.Puszka));
            Assert.Equal("Żółta brama ogrod", odczytany.Nazwa);

            // wyczyszczone pola czasu impulsu, okresu i opóźnienia wysyłane jak wpisane 0
            odbiornik.KonfiguracjaPrzekaznika.CzasImpulsu = "";
            odbiornik.OkresImpulsow = "";
            odbiornik.OpoznionaReakcjaNaPiloty_Czas = "";
            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.Przeslij(atrapa.Puszka));
            byte[] rejestry;
            Assert.Equal(RezultatFunkcji.Powodzenie, FunkcjeUrzadzenia.Odczytaj(atrapa.Puszka, Odbiornik.Klasa, id, 39, 4, out rejestry));
            Assert.Equal(new byte[] { 3 << 2, 1, 0, 0x80 | 1 }, rejestry);
        }

        [Fact]
        public void D_UstawPin_zmienia_PIN_ktory_SprawdzPin_przyjmuje()
        {
            byte[] id = { 0x0A, 0x0B, 0x0C, 0x0F };
            var odbiornik = new Odbiornik(id, new byte[0]) { PINnew = new byte[] { 5, 6, 7, 8 } };
            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.UstawPin(atrapa.Puszka));

            var zeStarymPinem = new Odbiornik(id, new byte[0]);
            Assert.False(zeStarymPinem.SprawdzPin(atrapa.Puszka));
            Assert.Equal(RezultatFunkcji.Niepowodzenie, zeStarymPinem.UstawPin(atrapa.Puszka));
            Assert.True(odbiornik.SprawdzPin(atrapa.Puszka));
        }

        [Fact]
        public void D_WlaczSzyfrowanie_zapisuje_ziarno_od_rejestru_23()
        {
            byte[] id = { 0x0A, 0x0B, 0x0C, 0x0F };
            byte[] ziarno = { 1, 2, 3, 4 };
            try
            {
                Assert.Equal(RezultatFunkcji.Powodzenie, new Odbiornik(id, new byte[0]).WlaczSzyfrowanie(atrapa.Puszka, ziarno));
            }
            finally
            {
                new Odbiornik(id, new byte[0]).WylaczSzyfrowanie(atrapa.Puszka);
            }
            byte[] rejestry;
            Assert.Equal(RezultatFunkcji.Powodzenie, FunkcjeUrzadzenia.Odczytaj(atrapa.Puszka, Odbiornik.Klasa, id, 23, 5, out rejestry));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0 }, rejestry);
        }

        private Odbiornik ObudzonaFurtka()
        {
            var odbiornik = new Odbiornik(new byte[] { 0x0A, 0x0B, 0x0C, 0x10 }, new byte[0]);
            Assert.True(new Odpytywacz().PobudzUrzadzenie(odbiornik));
            return odbiornik;
        }

        /// <summary>
        /// Jak lista pilotów odbiornika: WczytajKolejnegoPilota aż do pustego miejsca
        /// </summary>
        private List<OdczytanyPilotOdbiornika> WczytajPiloty(Odbiornik odbiornik)
        {
            var lista = new List<OdczytanyPilotOdbiornika>();
            OdczytanyPilotOdbiornika pilot;
            while (odbiornik.WczytajKolejnegoPilota(atrapa.Puszka, out pilot) == RezultatFunkcji.Powodzenie)
                lista.Add(pilot);
            odbiornik.ListaPilotow = new ObservableCollection<OdczytanyPilotOdbiornika>(lista);
            return lista;
        }

        [Fact]
        public void E_WczytajKolejnegoPilota_oddaje_piloty_odbiornika_z_pliku_atrapy()
        {
            var piloty = WczytajPiloty(ObudzonaFurtka());

            Assert.Equal(new[]
            {
                "20-1C-88-00 Kowalski Mieszkanie 12 " + new DateTime(2027, 3, 15).ToShortDateString() + " Odblokowany",
                "21-1C-88-00 Serwis Pilot serwisowy Brak Zablokowany",
                "22-1C-88-00  Garaz Brak Odblokowany",
            }, piloty.Select(p => p.Serial + " " + p.Podpis + " " + p.Opis + " " + p.DataWaznosci + " " + p.IsBlocked_String));
        }

        [Fact]
        public void F_Opis_grupa_i_blokada_pilota_zmienione_w_odbiorniku()
        {
            var odbiornik = ObudzonaFurtka();
            var piloty = WczytajPiloty(odbiornik);

            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.AktualizujOpisPilota(atrapa.Puszka, piloty[1], "Serwis bramy"));
            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.AktualizujGrupePilota(atrapa.Puszka, piloty[1], 5));
            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.AktualizujBlokadePilota(atrapa.Puszka, piloty[0], true));

            piloty = WczytajPiloty(odbiornik);
            Assert.Equal("Serwis bramy", piloty[1].Opis);
            Assert.True(piloty[0].IsBlocked);
            Assert.Contains("komenda specjalna 13 pilot 1: grupa 5", atrapa.Wyjscie);
        }

        [Fact]
        public void G_UsunPilota_usuwa_go_z_odbiornika_i_z_listy()
        {
            var odbiornik = ObudzonaFurtka();
            var usuwany = WczytajPiloty(odbiornik)[2];

            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.UsunPilota(atrapa.Puszka, usuwany));

            Assert.DoesNotContain(usuwany, odbiornik.ListaPilotow);
            Assert.Equal(new[] { "20-1C-88-00", "21-1C-88-00" }, WczytajPiloty(odbiornik).Select(p => p.Serial));
        }
    }
}
