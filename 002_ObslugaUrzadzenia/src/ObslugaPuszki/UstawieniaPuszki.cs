using ObslugaPuszki.RejestryPuszki;
using UrzadzenieHID;
using WspolneKlasy;

namespace ObslugaPuszki
{
    public static class UstawieniaPuszki
    {
        public static RezultatFunkcji ZmienRadio(HumanInterfaceDevice myDevice, Radio radio)
        {
            byte[] odpowiedz;
            return FunkcjePuszki.Wymiana(myDevice, FunkcjePuszki.KomendaPuszki.ZmienRadio, new byte[] { (byte)radio }, out odpowiedz);
        }

        /// <summary>
        /// Czas, przez jaki puszka czeka na odpowiedź radiową
        /// </summary>
        public static RezultatFunkcji ZmienTimeOut(HumanInterfaceDevice myDevice, ushort timeOut_ms)
        {
            byte[] odpowiedz;
            return FunkcjePuszki.Wymiana(myDevice, FunkcjePuszki.KomendaPuszki.ZmienTimeOut, new byte[] { (byte)timeOut_ms, (byte)(timeOut_ms >> 8) }, out odpowiedz);
        }

        public static RezultatFunkcji WlaczSzyfrowanieTransmisji(HumanInterfaceDevice myDevice, byte[] seed)
        {
            byte[] odpowiedz;
            return FunkcjePuszki.Wymiana(myDevice, FunkcjePuszki.KomendaPuszki.WlaczSzyfrowanie, seed, out odpowiedz);
        }

        public static RezultatFunkcji WylaczSzyfrowanieTransmisji(HumanInterfaceDevice myDevice)
        {
            byte[] odpowiedz;
            return FunkcjePuszki.Wymiana(myDevice, FunkcjePuszki.KomendaPuszki.WylaczSzyfrowanie, new byte[0], out odpowiedz);
        }
    }
}
