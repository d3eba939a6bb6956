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
    /// Testy w kolejności nazw: szukanie budzi wszystkie odbiorniki, więc test budzenia idzie przed nim.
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
    }
}
