using System.Linq;
using WspolneKlasy;

namespace ObslugaPuszki
{
    /// <summary>
    /// Ustawienia radia do rozmowy z bootloaderem pilota
    /// </summary>
    public static class UstawieniaBootloader
    {
        /// <summary>
        /// Długa preambuła budząca pilota, bez słowa synchronizacji
        /// </summary>
        public static UstawienieRejestru[] WybudzeniePilota = new UstawienieRejestru[]
        {
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PREAMBLEMSB, Wartosc = 0x01 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PREAMBLELSB, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_SYNCCONFIG, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PACKETCONFIG1, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PAYLOADLENGTH, Wartosc = 30 },
        };

        /// <summary>
        /// Zwykła transmisja: pakiety o zmiennej długości z CRC
        /// </summary>
        public static UstawienieRejestru[] Transmisja = new UstawienieRejestru[]
        {
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PREAMBLEMSB, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PREAMBLELSB, Wartosc = 0x03 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_SYNCCONFIG, Wartosc = 0x93 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PACKETCONFIG1, Wartosc = 0xD0 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PAYLOADLENGTH, Wartosc = 0x42 },
        };

        /// <summary>
        /// Transmisja bez słowa synchronizacji i CRC, do wysyłania wypełnienia 0xFF przerywającego zepsutą wymianę
        /// </summary>
        public static UstawienieRejestru[] Transmisja_Popsuta = new UstawienieRejestru[]
        {
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_SYNCCONFIG, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PACKETCONFIG1, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PAYLOADLENGTH, Wartosc = 30 },
        };

        public static byte[] PaczkaWybudzajacaPilota = Enumerable.Repeat((byte)0x55, 30).ToArray();
    }
}
