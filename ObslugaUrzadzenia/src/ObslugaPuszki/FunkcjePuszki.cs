using System;
using System.Linq;
using UrzadzenieHID;
using WspolneKlasy;

namespace ObslugaPuszki
{
    /// <summary>
    /// Wymiana raportów z puszką (USB HID, raporty 64-bajtowe, bez numeru raportu).
    ///
    /// Raport do puszki:    [0] komenda (KomendaPuszki), [1] liczba bajtów danych N (0-62), [2..2+N) dane.
    /// Raport z puszki:     [0] ta sama komenda, [1] status, [2] liczba bajtów danych N (0-61), [3..3+N) dane.
    /// Status:              0 - wykonano, 1 - puszka odmawia (zła komenda lub dane),
    ///                      2 - odpowiedź radiowa nie przyszła w czasie ustawionym przez ZmienTimeOut.
    ///
    /// Komendy i ich dane:
    ///   0x01 WyslijPakiet              pakiet radiowy; puszka nadaje go i nie czeka na odpowiedź
    ///   0x02 WyslijPakietZOdpowiedzia  pakiet radiowy; dane odpowiedzi to odebrany pakiet radiowy
    ///   0x03 ResetujRadio              brak
    ///   0x04 UstawRejestryRadia        pary [adres rejestru][wartość], najwyżej 31 par w raporcie
    ///   0x05 ZmienRadio                [RejestryPuszki.Radio]
    ///   0x06 ZmienTimeOut              [ms LSB][ms MSB]
    ///   0x07 WlaczSzyfrowanie          ziarno szyfrowania (1-8 bajtów)
    ///   0x08 WylaczSzyfrowanie         brak
    /// Każde wywołanie to jedna wymiana: zapis raportu i odczyt odpowiedzi. Nieudana wymiana USB daje
    /// BrakOdpowiedziPuszki, tak samo jak brak odpowiedzi radiowej; odmowa puszki daje Niepowodzenie.
    /// </summary>
    public static class FunkcjePuszki
    {
        internal enum KomendaPuszki : byte
        {
            WyslijPakiet = 0x01,
            WyslijPakietZOdpowiedzia = 0x02,
            ResetujRadio = 0x03,
            UstawRejestryRadia = 0x04,
            ZmienRadio = 0x05,
            ZmienTimeOut = 0x06,
            WlaczSzyfrowanie = 0x07,
            WylaczSzyfrowanie = 0x08,
        }

        private const int DlugoscRaportu = 64;
        private const int MaksymalnieDanych = DlugoscRaportu - 2;

        /// <summary>
        /// Wysyła pakiet radiowy bez czekania na odpowiedź
        /// </summary>
        public static RezultatFunkcji WyslijPakietNACK(HumanInterfaceDevice myDevice, byte[] pakiet)
        {
            return Wymiana(myDevice, KomendaPuszki.WyslijPakiet, pakiet);
        }

        /// <summary>
        /// Wysyła pakiet radiowy i czeka na odpowiedź urządzenia; przy powodzeniu odpowiedz to odebrany pakiet
        /// </summary>
        public static RezultatFunkcji WyslijPakietACK(HumanInterfaceDevice myDevice, byte[] pakiet, ref byte[] odpowiedz)
        {
            byte[] odebrany;
            RezultatFunkcji rezultat = Wymiana(myDevice, KomendaPuszki.WyslijPakietZOdpowiedzia, pakiet, out odebrany);
            if (rezultat == RezultatFunkcji.Powodzenie)
                odpowiedz = odebrany;
            return rezultat;
        }

        public static RezultatFunkcji ResetujRadio(HumanInterfaceDevice myDevice)
        {
            return Wymiana(myDevice, KomendaPuszki.ResetujRadio, new byte[0]);
        }

        /// <summary>
        /// Ustawia rejestry radia w podanej kolejności, po 31 w jednym raporcie
        /// </summary>
        public static RezultatFunkcji UstawRejestryRadia(HumanInterfaceDevice myDevice, UstawienieRejestru[] ustawienia)
        {
            RezultatFunkcji rezultat = RezultatFunkcji.Powodzenie;
            for (int i = 0; i < ustawienia.Length && rezultat == RezultatFunkcji.Powodzenie; i += MaksymalnieDanych / 2)
            {
                byte[] dane = ustawienia.Skip(i).Take(MaksymalnieDanych / 2).SelectMany(u => new byte[] { u.Adres, u.Wartosc }).ToArray();
                rezultat = Wymiana(myDevice, KomendaPuszki.UstawRejestryRadia, dane);
            }
            return rezultat;
        }

        internal static RezultatFunkcji Wymiana(HumanInterfaceDevice myDevice, KomendaPuszki komenda, byte[] dane)
        {
            byte[] odpowiedz;
            return Wymiana(myDevice, komenda, dane, out odpowiedz);
        }

        internal static RezultatFunkcji Wymiana(HumanInterfaceDevice myDevice, KomendaPuszki komenda, byte[] dane, out byte[] odpowiedz)
        {
            odpowiedz = null;
            if (dane.Length > MaksymalnieDanych)
                return RezultatFunkcji.Niepowodzenie;

            byte[] raport = new byte[DlugoscRaportu];
            raport[0] = (byte)komenda;
            raport[1] = (byte)dane.Length;
            dane.CopyTo(raport, 2);

            byte[] odebrany;
            if (!myDevice.Write(raport) || !myDevice.Read(out odebrany) || odebrany.Length < 3 || odebrany[0] != (byte)komenda)
                return RezultatFunkcji.BrakOdpowiedziPuszki;

            switch (odebrany[1])
            {
                case 0:
                    odpowiedz = odebrany.Skip(3).Take(odebrany[2]).ToArray();
                    return RezultatFunkcji.Powodzenie;
                case 2:
                    return RezultatFunkcji.BrakOdpowiedziPuszki;
                default:
                    return RezultatFunkcji.Niepowodzenie;
            }
        }
    }
}
