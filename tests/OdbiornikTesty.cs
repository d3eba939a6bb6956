using System.Collections.Generic;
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

            Assert.True(new Odpytywacz().PobudzUrzadzenie(odbiornik));
        }

        [Fact]
        public void B_PoszukiwaczUrzadzen_znajduje_odbiornik_bez_NIP()
        {
            var znalezione = new List<string>();
            var koniec = new ManualResetEvent(false);
            var poszukiwacz = new PoszukiwaczUrzadzen(0x04D8, 0x55AB) { NIP = ManufacturerKeyGenerator.ConvertNIPStringToBytes("1234567890") };
            poszukiwacz.FoundNewOdbiornikEventHandler += (s, e) => znalezione.Add(((Odbiornik)s).ID);
            poszukiwacz.FinishedEventHandler += (s, e) => koniec.Set();

            poszukiwacz.Start();

            Assert.True(koniec.WaitOne(120000));
            Assert.Equal(PoszukiwaczUrzadzenErrorCode.None, poszukiwacz.ErrorCode);
            Assert.Equal(new[] { "0A-0B-0C-0F" }, znalezione);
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
        }

        [Fact]
        public void D_UstawPin_zmienia_PIN_ktory_SprawdzPin_przyjmuje()
        {
            byte[] id = { 0x0A, 0x0B, 0x0C, 0x0F };
            var odbiornik = new Odbiornik(id, new byte[0]) { PINnew = new byte[] { 5, 6, 7, 8 } };
            Assert.Equal(RezultatFunkcji.Powodzenie, odbiornik.UstawPin(atrapa.Puszka));

            var zeStarymPinem = new Odbiornik(id, new byte[0]);
            Assert.False(zeStarymPinem.SprawdzPin(atrapa.Puszka));
            Assert.Equal(RezultatFunkcji.Blad, zeStarymPinem.UstawPin(atrapa.Puszka));
            Assert.True(odbiornik.SprawdzPin(atrapa.Puszka));
        }
    }
}
