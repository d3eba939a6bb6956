using System;
using System.Linq;
using ObslugaPuszki;
using UrzadzenieHID;
using WspolneKlasy;

namespace ObslugaUrzadzenia
{
    public class FunkcjeUrzadzenia
    {
        /// <summary>
        /// Pyta urządzenia czy mogą się przedstawić
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym hidem</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji HejoChceZTobaGadac(HumanInterfaceDevice myDevice)
        {

            // Sends with type and id filled with 0xFF, which the packet carries unchanged in bytes
            // 0–5; how devices treat these values is decided on their side.
            return HejoChceZTobaGadac(myDevice, new byte[2] { 0xFF, 0xFF }, new byte[4] { 0xFF, 0xFF, 0xFF, 0xFF });

        }

        /// <summary>
        /// Pyta urządzenia czy mogą się przedstawić
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym hidem</param>
        /// <param name="typUrzadzenia">Identyfikator typu urządzenia</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji HejoChceZTobaGadac(HumanInterfaceDevice myDevice, byte[] typUrzadzenia)
        {

            // Only the id is filled with 0xFF here; the caller supplies the type.
            return HejoChceZTobaGadac(myDevice, typUrzadzenia, new byte[4] { 0xFF, 0xFF, 0xFF, 0xFF });

        }

        /// <summary>
        /// Pyta urządzenia czy mogą się przedstawić
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym hidem</param>
        /// <param name="typUrzadzenia">Identyfikator typu urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji HejoChceZTobaGadac(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia)
        {

            // Seven bytes: type in bytes 0–1, id in bytes 2–5, command code in byte 6.
            // typUrzadzenia needs at least 2 bytes and idUrzadzenia at least 4, or indexing throws
            // IndexOutOfRangeException; extra bytes are ignored.
            byte[] pakietHID = new byte[7];

            pakietHID[0] = typUrzadzenia[0];
            pakietHID[1] = typUrzadzenia[1];
            pakietHID[2] = idUrzadzenia[0];
            pakietHID[3] = idUrzadzenia[1];
            pakietHID[4] = idUrzadzenia[2];
            pakietHID[5] = idUrzadzenia[3];
            // The enum value is cast to a single byte, so command codes must stay within 0–255.
            pakietHID[6] = (byte)KomendaUrzadzenia.HejoChceZTobaGadac;

            // This command goes through the NACK variant and gets no reply buffer, unlike the
            // other commands, which use WyslijPakietACK.
            return FunkcjePuszki.WyslijPakietNACK(myDevice, pakietHID);

        }

        /// <summary>
        /// Żąda od urządzenia identyfikatora
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Identyfikator typu urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji PrzedstawSie(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia)
        {
            // The returned id is discarded; only the status reaches the caller.
            byte[] dane;
            return PrzedstawSie(myDevice, typUrzadzenia, idUrzadzenia, out dane);
        }

        /// <summary>
        /// Żąda od urządzenia identyfikatora
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Identyfikator typu urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <param name="idUrzadzeniaOdpowiedz">Odesłany identyfikator urządzenia w odpowiedzi</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji PrzedstawSie(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia, out byte[] idUrzadzeniaOdpowiedz)
        {
            // The returned type is discarded here.
            byte[] typUrzadzeniaOdpowiedz;

            return PrzedstawSie(myDevice, typUrzadzenia, idUrzadzenia, out typUrzadzeniaOdpowiedz, out idUrzadzeniaOdpowiedz);
        }

        /// <summary>
        /// Żąda od urządzenia identyfikatora
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Identyfikator typu urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <param name="typUrzadzeniaOdpowiedz">Odesłany typ urządzenia w odpowiedzi</param>
        /// <param name="idUrzadzeniaOdpowiedz">Odesłany identyfikator urządzenia w odpowiedzi</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji PrzedstawSie(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia, out byte[] typUrzadzeniaOdpowiedz, out byte[] idUrzadzeniaOdpowiedz)
        {

            //Formowanie pakietu wysyłanego
            byte[] pakietWyslany = new byte[7];
            // Only a result equal to Niepowodzenie is treated as failure below; any other
            // status, BrakOdpowiedziPuszki included, still reads the type and id out of this buffer.
            byte[] pakietOdebrany = new byte[7];

            pakietWyslany[0] = typUrzadzenia[0];
            pakietWyslany[1] = typUrzadzenia[1];
            pakietWyslany[2] = idUrzadzenia[0];
            pakietWyslany[3] = idUrzadzenia[1];
            pakietWyslany[4] = idUrzadzenia[2];
            pakietWyslany[5] = idUrzadzenia[3];
            pakietWyslany[6] = (byte)KomendaUrzadzenia.PrzedstawSie;

            //Wywolanie funkcji wysyłającej i odbierającej pakiet

            var czyWyslano = FunkcjePuszki.WyslijPakietACK(myDevice, pakietWyslany, ref pakietOdebrany);

            //Jeśli nie odebrano pakietu poprawnie, zwracam z odpowiednim ostrzeżeniem(do kompletu zwaracam puste tablice, brak będzię zapewne zwracany w miejsce wyjściowe przez referencję)
            if (czyWyslano == RezultatFunkcji.Niepowodzenie)
            {
                // On failure both outputs are zero-filled arrays of the normal lengths (2 and 4),
                // so callers can index them without a null check.
                typUrzadzeniaOdpowiedz = new byte[2];
                idUrzadzeniaOdpowiedz = new byte[4];
                return czyWyslano;
            }

            //Formowanie odesłanej odpowiedzi id urządzenia
            typUrzadzeniaOdpowiedz = new byte[2];
            typUrzadzeniaOdpowiedz[0] = pakietOdebrany[0];
            typUrzadzeniaOdpowiedz[1] = pakietOdebrany[1];
            // Takes everything from byte 2 onward, so the id length follows the length of the
            // received buffer. A reply replaces the buffer: this is then the 4-byte id followed by
            // the 5-byte NIP, which PoszukiwaczUrzadzen reads from index 4. Without a reply it is the
            // 5 zero bytes left in the 7-byte buffer.
            idUrzadzeniaOdpowiedz = pakietOdebrany.Skip(2).ToArray();

            return czyWyslano;
        }

        /// <summary>
        /// Sprawdza czu urządzenie jest podłączone, bez zwracania argumentów
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji OdezwijSie(HumanInterfaceDevice myDevice)
        {
            // Same 0xFF filling of type and id as in HejoChceZTobaGadac.
            return OdezwijSie(myDevice, new byte[2] { 0xFF, 0xFF }, new byte[4] { 0xFF, 0xFF, 0xFF, 0xFF });
        }

        /// <summary>
        /// Sprawdza czu urządzenie jest podłączone, bez zwracania argumentów
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Identyfikator typu urządzenia</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji OdezwijSie(HumanInterfaceDevice myDevice, byte[] typUrzadzenia)
        {
            return OdezwijSie(myDevice, typUrzadzenia, new byte[4] { 0xFF, 0xFF, 0xFF, 0xFF });
        }

        /// <summary>
        /// Sprawdza czu urządzenie jest podłączone, bez zwracania argumentów
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Identyfikator typu urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji OdezwijSie(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia)
        {

            byte[] pakietWyslany = new byte[7];

            pakietWyslany[0] = typUrzadzenia[0];
            pakietWyslany[1] = typUrzadzenia[1];
            pakietWyslany[2] = idUrzadzenia[0];
            pakietWyslany[3] = idUrzadzenia[1];
            pakietWyslany[4] = idUrzadzenia[2];
            pakietWyslany[5] = idUrzadzenia[3];
            pakietWyslany[6] = (byte)KomendaUrzadzenia.OdezwijSie;

            // The reply buffer is passed as null, so any reply content is dropped and only the
            // returned status matters.
            byte[] pakietOdebrany = null;

            return FunkcjePuszki.WyslijPakietACK(myDevice, pakietWyslany, ref pakietOdebrany);

        }

        /// <summary>
        /// Zapisuje podane dane do komórek w urządzeniu
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Typ urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <param name="adresPierwszejKomorki">Adres pierwszej komórki do zapisu (kolejne będą zapisane po niej)</param>
        /// <param name="dane">Dane do zapisu</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji Zapisz(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia, int adresPierwszejKomorki, byte[] dane)
        {
            // If dane is empty the loop still runs; the packet is just the 9-byte header.
            RezultatFunkcji rezultat = RezultatFunkcji.BrakOdpowiedziPuszki;

            // Up to 3 attempts; the first Powodzenie returns at once. After three failures the status of
            // the last attempt is returned.
            for (int i = 0; i < 3; i++)
            {
                // The packet is rebuilt on every attempt because the previous call may have
                // written the reply into the same array.
                byte[] pakietWyslany = new byte[9 + dane.Length];

                pakietWyslany[0] = typUrzadzenia[0];
                pakietWyslany[1] = typUrzadzenia[1];
                pakietWyslany[2] = idUrzadzenia[0];
                pakietWyslany[3] = idUrzadzenia[1];
                pakietWyslany[4] = idUrzadzenia[2];
                pakietWyslany[5] = idUrzadzenia[3];
                pakietWyslany[6] = (byte)KomendaUrzadzenia.Zapisz;
                // The address goes little-endian into two bytes, low byte first, so only 0–65535
                // is sent; for example 0x1234 gives byte 7 = 0x34 and byte 8 = 0x12. Higher bits
                // are dropped silently.
                pakietWyslany[7] = (byte)adresPierwszejKomorki;
                pakietWyslany[8] = (byte)(adresPierwszejKomorki >> 8);
                for (int j = 0; j < dane.Count(); j++) pakietWyslany[j + 9] = dane[j];

                // The same array is sent and takes the reply, so after the call it holds the
                // device's answer, not the request.
                rezultat = FunkcjePuszki.WyslijPakietACK(myDevice, pakietWyslany, ref pakietWyslany);
                if (rezultat == RezultatFunkcji.Powodzenie) return rezultat;
            }
            return rezultat;
        }

        /// <summary>
        /// Zapisuje podane dane do komórek w urządzeniu (JEDNA PROBA)
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Typ urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <param name="adresPierwszejKomorki">Adres pierwszej komórki do zapisu (kolejne będą zapisane po niej)</param>
        /// <param name="dane">Dane do zapisu</param>
        /// <param name="pakietUrzadzenia">Zwrócony pakiet z urządzenia</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji Zapisz_JednaProba(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia, int adresPierwszejKomorki, byte[] dane, out byte[] pakietUrzadzenia)
        {
            RezultatFunkcji rezultat = RezultatFunkcji.BrakOdpowiedziPuszki;

            // After the call this output holds whatever WyslijPakietACK left in the shared buffer,
            // which is the reply when the exchange succeeds.
            pakietUrzadzenia = new byte[9 + dane.Length];

            pakietUrzadzenia[0] = typUrzadzenia[0];
            pakietUrzadzenia[1] = typUrzadzenia[1];
            pakietUrzadzenia[2] = idUrzadzenia[0];
            pakietUrzadzenia[3] = idUrzadzenia[1];
            pakietUrzadzenia[4] = idUrzadzenia[2];
            pakietUrzadzenia[5] = idUrzadzenia[3];
            pakietUrzadzenia[6] = (byte)KomendaUrzadzenia.Zapisz;
            pakietUrzadzenia[7] = (byte)adresPierwszejKomorki;
            pakietUrzadzenia[8] = (byte)(adresPierwszejKomorki >> 8);
            for (int j = 0; j < dane.Count(); j++) pakietUrzadzenia[j + 9] = dane[j];


            rezultat = FunkcjePuszki.WyslijPakietACK(myDevice, pakietUrzadzenia, ref pakietUrzadzenia);
            if (rezultat == RezultatFunkcji.Powodzenie) return rezultat;


            return rezultat;
        }

        /// <summary>
        /// Zapisuje podane dane do komórek w urządzeniu
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Typ urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <param name="adresPierwszejKomorki">Adres pierwszej komórki do zapisu (kolejne będą zapisane po niej)</param>
        /// <param name="dane">Dane do zapisu</param>
        /// <param name="pakietUrzadzenia">Zwrócony pakiet z urządzenia</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji Zapisz(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia, int adresPierwszejKomorki, byte[] dane, out byte[] pakietUrzadzenia)
        {
            RezultatFunkcji rezultat = RezultatFunkcji.BrakOdpowiedziPuszki;

            // This first allocation is replaced inside the loop; it only makes sure the out
            // parameter is assigned.
            pakietUrzadzenia = new byte[9 + dane.Length];

            for (int i = 0; i < 3; i++)
            {

                // A new array on each attempt because the call below swaps the request for the
                // reply.
                pakietUrzadzenia = new byte[9 + dane.Length];

                pakietUrzadzenia[0] = typUrzadzenia[0];
                pakietUrzadzenia[1] = typUrzadzenia[1];
                pakietUrzadzenia[2] = idUrzadzenia[0];
                pakietUrzadzenia[3] = idUrzadzenia[1];
                pakietUrzadzenia[4] = idUrzadzenia[2];
                pakietUrzadzenia[5] = idUrzadzenia[3];
                pakietUrzadzenia[6] = (byte)KomendaUrzadzenia.Zapisz;
                pakietUrzadzenia[7] = (byte)adresPierwszejKomorki;
                pakietUrzadzenia[8] = (byte)(adresPierwszejKomorki >> 8);
                for (int j = 0; j < dane.Count(); j++) pakietUrzadzenia[j + 9] = dane[j];


                // On success or after the last failure, pakietUrzadzenia is the buffer from the
                // last exchange.
                rezultat = FunkcjePuszki.WyslijPakietACK(myDevice, pakietUrzadzenia, ref pakietUrzadzenia);
                if (rezultat == RezultatFunkcji.Powodzenie) return rezultat;

            }
            return rezultat;
        }

        /// <summary>
        /// Odczytuje dane z komórek
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Identyfikator typu urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <param name="adresPierwszejKomorki">Adrees pierwszej komórki</param>
        /// <param name="liczbaBajtowDanych">Ilość bajtów do odczytania</param>
        /// <param name="odczytaneDane">Odczytane dane (null w przypadku błędu)</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji Odczytaj(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia, int adresPierwszejKomorki, int liczbaBajtowDanych, out byte[] odczytaneDane)
        {


            RezultatFunkcji rezultat = RezultatFunkcji.BrakOdpowiedziPuszki;

            for (int i = 0; i < 3; i++)
            {
                // Ten bytes: header, address in bytes 7–8 and the count in byte 9. The count is
                // cast to a byte, so only 0–255 is sent; 300 would be sent as 44.
                byte[] pakietWyslany = new byte[10];

                pakietWyslany[0] = typUrzadzenia[0];
                pakietWyslany[1] = typUrzadzenia[1];
                pakietWyslany[2] = idUrzadzenia[0];
                pakietWyslany[3] = idUrzadzenia[1];
                pakietWyslany[4] = idUrzadzenia[2];
                pakietWyslany[5] = idUrzadzenia[3];
                pakietWyslany[6] = (byte)KomendaUrzadzenia.Odczytaj;
                pakietWyslany[7] = (byte)adresPierwszejKomorki;
                pakietWyslany[8] = (byte)(adresPierwszejKomorki >> 8);
                pakietWyslany[9] = (byte)liczbaBajtowDanych;

                // The reply overwrites pakietWyslany; the data is read from it starting at offset
                // 6.
                rezultat = FunkcjePuszki.WyslijPakietACK(myDevice, pakietWyslany, ref pakietWyslany);

                if (rezultat == RezultatFunkcji.Powodzenie)
                {
                    odczytaneDane = new byte[liczbaBajtowDanych];
                    // Needs a reply of at least 6 + liczbaBajtowDanych bytes, otherwise Array.Copy
                    // throws ArgumentException. For 4 bytes, reply bytes 6–9 are copied.
                    Array.Copy(pakietWyslany, 6, odczytaneDane, 0, liczbaBajtowDanych);
                    return rezultat;
                }

            }
            // null only when all three attempts fail, matching the parameter description.
            odczytaneDane = null;
            return rezultat;
        }

        /// <summary>
        /// Zwraca wersję urządzenia
        /// </summary>
        /// <param name="myDevice">Obiekt z wbudowanym HIDem</param>
        /// <param name="typUrzadzenia">Typ urządzenia</param>
        /// <param name="idUrzadzenia">Identyfikator urządzenia</param>
        /// <param name="ver">Odczytana wersja</param>
        /// <returns>Status wykonania</returns>
        public static RezultatFunkcji Wersja(HumanInterfaceDevice myDevice, byte[] typUrzadzenia, byte[] idUrzadzenia, out byte[] ver)
        {
            // Starts as Powodzenie but is always overwritten, because the loop runs at least once.
            RezultatFunkcji rezultat = RezultatFunkcji.Powodzenie;

            for (int i = 0; i < 3; i++)
            {
                // Bytes 7–9 stay zero; this command sends no arguments after the command code.
                byte[] pakietWyslany = new byte[10];

                pakietWyslany[0] = typUrzadzenia[0];
                pakietWyslany[1] = typUrzadzenia[1];
                pakietWyslany[2] = idUrzadzenia[0];
                pakietWyslany[3] = idUrzadzenia[1];
                pakietWyslany[4] = idUrzadzenia[2];
                pakietWyslany[5] = idUrzadzenia[3];
                pakietWyslany[6] = (byte)KomendaUrzadzenia.Wersja;

                rezultat = FunkcjePuszki.WyslijPakietACK(myDevice, pakietWyslany, ref pakietWyslany);
                if (rezultat == RezultatFunkcji.Powodzenie)
                {
                    // The version is reply bytes 6 and 7, in the order received.
                    ver = new byte[2] { pakietWyslany[6], pakietWyslany[7] };
                    return rezultat;
                }
            }

            // When every attempt fails, ver is still set to {0x01, 0x00}, so always check the
            // returned status before trusting ver.
            ver = new byte[2] { 0x01, 0x00 };
            return rezultat;
        }
    }
}
