using System.Linq;
using ObslugaPuszki;
using ObslugaUrzadzenia;
using WspolneKlasy;
using Xunit;

namespace Testy
{
    [Collection("Atrapa")]
    public class FunkcjeUrzadzeniaTesty
    {
        private static readonly byte[] KlasaCzujnika = { 0x01, 0x00 };
        private static readonly byte[] IdCzujnika = { 0x11, 0x22, 0x33, 0x44 };
        private readonly Atrapa atrapa;

        public FunkcjeUrzadzeniaTesty(Atrapa atrapa)
        {
            this.atrapa = atrapa;
            UstawieniaPuszki.ZmienTimeOut(atrapa.Puszka, 20);
        }

        [Fact]
        public void Zapisz_potem_Odczytaj_oddaje_zapisane_dane()
        {
            byte[] dane = { 0x10, 0x20, 0x30 };
            Assert.Equal(RezultatFunkcji.Powodzenie, FunkcjeUrzadzenia.Zapisz(atrapa.Puszka, KlasaCzujnika, IdCzujnika, 0x30, dane));

            byte[] odczytane;
            Assert.Equal(RezultatFunkcji.Powodzenie, FunkcjeUrzadzenia.Odczytaj(atrapa.Puszka, KlasaCzujnika, IdCzujnika, 0x30, 3, out odczytane));
            Assert.Equal(dane, odczytane);
        }

        [Fact]
        public void Wersja_podaje_wersje_urzadzenia()
        {
            byte[] wersja;
            Assert.Equal(RezultatFunkcji.Powodzenie, FunkcjeUrzadzenia.Wersja(atrapa.Puszka, KlasaCzujnika, IdCzujnika, out wersja));
            Assert.Equal(new byte[] { 0x02, 0x01 }, wersja);
        }

        [Fact]
        public void PrzedstawSie_podaje_typ_i_ID()
        {
            byte[] typ, id;
            Assert.Equal(RezultatFunkcji.Powodzenie, FunkcjeUrzadzenia.PrzedstawSie(atrapa.Puszka, KlasaCzujnika, IdCzujnika, out typ, out id));
            Assert.Equal(KlasaCzujnika, typ);
            Assert.Equal(IdCzujnika, id.Take(4).ToArray());
        }

        [Fact]
        public void OdezwijSie_udaje_sie_dla_obudzonego_urzadzenia()
        {
            Assert.Equal(RezultatFunkcji.Powodzenie, FunkcjeUrzadzenia.OdezwijSie(atrapa.Puszka, KlasaCzujnika, IdCzujnika));
        }

        [Fact]
        public void Pakiet_do_nieobecnego_ID_konczy_sie_brakiem_odpowiedzi()
        {
            byte[] odczytane;
            Assert.Equal(RezultatFunkcji.BrakOdpowiedziPuszki, FunkcjeUrzadzenia.Odczytaj(atrapa.Puszka, KlasaCzujnika, new byte[] { 9, 9, 9, 9 }, 0, 1, out odczytane));
            Assert.Null(odczytane);
        }
    }
}
