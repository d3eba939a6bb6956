using UrzadzenieHID;
using WspolneKlasy;

namespace ObslugaPuszki
{
    public static class UstawieniaRadia
    {
        /// <summary>
        /// Moc nadawania 0-15 (wyjście PA_BOOST)
        /// </summary>
        public static RezultatFunkcji UstawNowaMocNadawania(HumanInterfaceDevice myDevice, byte moc)
        {
            // Only the low four bits of moc are kept, under a fixed 0xF upper nibble, e.g. 20
            // gives 0xF4.
            return FunkcjePuszki.UstawRejestryRadia(myDevice, new UstawienieRejestru[]
            {
                new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PACONFIG, Wartosc = (byte)(0xF0 | (moc & 0x0F)) }
            });
        }
    }
}
