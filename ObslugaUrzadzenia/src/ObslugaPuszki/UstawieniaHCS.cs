using WspolneKlasy;

namespace ObslugaPuszki
{
    /// <summary>
    /// Nadawanie ramek HCS (OOK, 433,92 MHz, 2500 b/s) jako pakietów radia
    /// </summary>
    public static class UstawieniaHCS
    {
        public static UstawienieRejestru[] RejestryRadiaWysylanieJakoPakiet = new UstawienieRejestru[]
        {
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_OPMODE, Wartosc = 0x21 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_BITRATEMSB, Wartosc = 0x32 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_BITRATELSB, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_FRFMSB, Wartosc = 0x6C },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_FRFMID, Wartosc = 0x7A },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_FRFLSB, Wartosc = 0xE1 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PREAMBLEMSB, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PREAMBLELSB, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_SYNCCONFIG, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PACKETCONFIG1, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = RejestryRadia_FSK_OOK.REG_PACKETCONFIG2, Wartosc = 0x40 },
        };

        /// <summary>
        /// Ramka z dopisanym na końcu bajtem kontrolnym (CRC-8, wielomian 0x07)
        /// </summary>
        public static byte[] GenerujRamkeHCS_8B_danych(byte[] ramka)
        {
            byte[] wynik = new byte[ramka.Length + 1];
            ramka.CopyTo(wynik, 0);
            byte crc = 0;
            foreach (byte b in ramka)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            }
            wynik[ramka.Length] = crc;
            return wynik;
        }
    }
}
