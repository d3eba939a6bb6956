using ObslugaPuszki.RejestryPuszki;
using UrzadzenieHID;
using WspolneKlasy;

namespace ObslugaPuszki
{
    public static class UstawieniaPuszki
    {
        public static RezultatFunkcji ZmienRadio(HumanInterfaceDevice myDevice, Radio radio)
        {
            // The radio value travels as a single byte.
            return FunkcjePuszki.Wymiana(myDevice, FunkcjePuszki.KomendaPuszki.ZmienRadio, new byte[] { (byte)radio });
        }

        /// <summary>
        /// Czas, przez jaki puszka czeka na odpowiedź radiową
        /// </summary>
        public static RezultatFunkcji ZmienTimeOut(HumanInterfaceDevice myDevice, ushort timeOut_ms)
        {
            // The timeout goes low byte first, e.g. 1000 ms is sent as 0xE8, 0x03.
            return FunkcjePuszki.Wymiana(myDevice, FunkcjePuszki.KomendaPuszki.ZmienTimeOut, new byte[] { (byte)timeOut_ms, (byte)(timeOut_ms >> 8) });
        }

        public static RezultatFunkcji WlaczSzyfrowanieTransmisji(HumanInterfaceDevice myDevice, byte[] seed)
        {
            return FunkcjePuszki.Wymiana(myDevice, FunkcjePuszki.KomendaPuszki.WlaczSzyfrowanie, seed);
        }

        public static RezultatFunkcji WylaczSzyfrowanieTransmisji(HumanInterfaceDevice myDevice)
        {
            // The command is sent with an empty payload.
            return FunkcjePuszki.Wymiana(myDevice, FunkcjePuszki.KomendaPuszki.WylaczSzyfrowanie, new byte[0]);
        }
    }
}
