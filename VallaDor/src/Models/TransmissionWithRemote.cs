/*
 * Builds a byte image of a remote's memory and writes it to the remote, or reads the remote's
 * memory back, by radio through a USB HID device opened with the given vendor and product IDs. The
 * constructor used picks the job. The NIP-only one prepares a read, the expiry one builds a
 * two-byte image for address 16, and the full one builds a 236-byte image for address 3 and sets
 * tworzenieNowegoPilota. StartSending or StartReceiving runs WyslijUstawienia or
 * OdczytajUstawienia on a new thread, which calls SzukajPilota to find and check the remote and
 * then the bootloader write or read loop. Results come back through ErrorCode,
 * OperacjaZakonczonaPomyslnie and the three events, and after a successful read GetReceivedValues
 * parses the 256 bytes left in the EEPROM field.
 */
using ObslugaPuszki;
using ObslugaPuszki.RejestryPuszki;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using UrzadzenieHID;
using WspolneKlasy;

namespace VallaDor.Models
{
    /// <summary>
    /// Each instance owns one HumanInterfaceDevice and one EEPROM buffer. The constructor used sets
    /// the flags that SzukajPilota and Szukaj_CMOSTEK_Dwuklik_Bootloader consult, and the buffer
    /// holds either the image to write or, after a read, the 256 bytes received.
    /// </summary>
    public class TransmissionWithRemote
    {
        /// <summary>
        /// Raised with this instance as sender when the send or read thread ends, whether it
        /// succeeded or not, so handlers must check OperacjaZakonczonaPomyslnie and ErrorCode.
        /// </summary>
        public event EventHandler FinishedEventHandler;
        /// <summary>
        /// The sender is the progress fraction boxed as a double from 0 to 1 and the EventArgs is
        /// null; it is raised from the worker thread, not the caller's.
        /// </summary>
        public event EventHandler UpdateProgressBarEventHandler;
        /// <summary>
        /// Raised with a null sender right after FinishedEventHandler at the end of both the send
        /// and the read thread.
        /// </summary>
        public event EventHandler CloseProgressBarEventHandler;

        #region CONSTS
        private const int LiczbaProbDlaDanych = 5;
        private const int LiczbaProbDlaPoczatkuIKoncaTransmisji = 10;

        /// <summary>
        /// Number of passes SzukajPilota makes, each starting with a radio reset.
        /// </summary>
        private const int BOOTLOADER_LiczbaProbPoczatkuTransmisji = 10;
        /// <summary>
        /// READ_ID attempts within one search pass.
        /// </summary>
        private const int BOOTLOADER_LiczbaProbPoczatkuTransmisji_Pakiet = 3;
        /// <summary>
        /// Tries per single bootloader packet in the write loop, the read loop and both check
        /// methods.
        /// </summary>
        private const int BOOTLOADER_LiczbaProbPaczki = 50;

        private const ushort BOOTLOADER_TimeOut_Read_ID = 50;
        private const ushort BOOTLOADER_TimeOut_Erase = 1000;
        private const ushort BOOTLOADER_TimeOut_WriteFlash = 50;
        private const ushort BOOTLOADER_TimeOut_WriteConfig = 50;
        private const ushort BOOTLOADER_TimeOut_WriteEEPROM = 50;
        private const ushort BOOTLOADER_TimeOut_AcceptEEPROM = 1000;
        private const ushort BOOTLOADER_TimeOut_Read_EEPROM = 100;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// When true, SzukajPilota also rejects a remote whose first 15 Podpis bytes are all 0 or
        /// 0xFF; it has no effect while a new remote is being created.
        /// </summary>
        public bool CheckPodpis { get; set; }
        /// <summary>
        /// Holds the first failure reason; SzukajPilota stops retrying as soon as it is no longer
        /// None.
        /// </summary>
        public TransmitionWithPilotErrorCode ErrorCode { get; private set; }
        public bool OperacjaZakonczonaPomyslnie { get; private set; }
        /// <summary>
        /// Filled by Check_IfThereIsThePodpis from the reply to a read at address 3: the type byte,
        /// four serial bytes and 16 Podpis bytes.
        /// </summary>
        public byte[] OdczytanySerialPilota { get; private set; }
        public Podpis OdczytanyPodpisPilota { get; private set; }
        public TypPilotaEnum OdczytanyTypPilota { get; private set; }

        /// <summary>
        /// Set by the full constructor; SzukajPilota then skips the NIP and Podpis checks.
        /// </summary>
        private bool tworzenieNowegoPilota = false;
        /// <summary>
        /// Set by OdczytajUstawienia and cleared by both GenerujDanePilota overloads; while true,
        /// any remote that answers READ_ID is accepted without a model check.
        /// </summary>
        private bool odczytPilota = false;
        /// <summary>
        /// Set by the expiry-only constructor so the model check is skipped;
        /// WybranyPilotDoProgramowania is set only by the full overload and would stay at its
        /// default here.
        /// </summary>
        private bool aktualizacjaDatyWaznosci_NieSprawdzajModeluPilota = false;
        #endregion

        #region PRIVATE FIELDS
        private int _VendorID, _ProductID;
        private HumanInterfaceDevice Device;
        private string _NIP_string;
        /// <summary>
        /// Remote address where the first byte of EEPROM is written: 3 for a full image, 16 for an
        /// expiry update.
        /// </summary>
        private int BOOTLOADER_EEPROM_Offset;
        /// <summary>
        /// Holds the image to write or, after WczytajDaneZPilota_Dwuklik_Bootloader, the 256 bytes
        /// read from address 0, which GetReceivedValues parses.
        /// </summary>
        private byte[] EEPROM;
        /// <summary>
        /// Compared in Szukaj_CMOSTEK_Dwuklik_Bootloader with the number of bits set in the
        /// remote's reply.
        /// </summary>
        private PilotKlawiszeEnum WybranyPilotDoProgramowania;
        #endregion

        /// <summary>
        /// Prepares a read; EEPROM stays null until StartReceiving fills it.
        /// </summary>
        public TransmissionWithRemote(string NIP, int vendorID, int productID)
        {
            CheckPodpis = false;
            _VendorID = vendorID;
            _ProductID = productID;
            _NIP_string = NIP;
            Device = new HumanInterfaceDevice(vendorID, productID);
        }
        /// <summary>
        /// Prepares an expiry-only write. The two bytes land at address 16, where the full layout
        /// keeps them: 3 plus 1 type byte, 4 serial bytes and 8 key bytes.
        /// </summary>
        public TransmissionWithRemote(DateTime? dataWaznosci, string NIP, int vendorID, int productID)
        {
            CheckPodpis = false;
            _VendorID = vendorID;
            _ProductID = productID;
            _NIP_string = NIP;
            Device = new HumanInterfaceDevice(vendorID, productID);
            aktualizacjaDatyWaznosci_NieSprawdzajModeluPilota = true;

            int startIndexToWrite;
            EEPROM = GenerujDanePilota(out startIndexToWrite, dataWaznosci);
            BOOTLOADER_EEPROM_Offset = startIndexToWrite;
        }
        /// <summary>
        /// Prepares a full write of a new remote. The 236-byte image goes to address 3, and because
        /// tworzenieNowegoPilota is set, the remote's NIP and Podpis are not checked first.
        /// </summary>
        public TransmissionWithRemote(TypPilotaEnum typPilota,
                                      PilotKlawiszeEnum pilotKlawiszeEnum,
                                      DateTime serialDate,
                                      DateTime? dataWaznosci,
                                      byte[] podpis,
                                      string opis,
                                      List<AkcjaPrzycisku> akcje,
                                      byte[] manufactureKey,
                                      string NIP,
                                      int vendorID,
                                      int productID)
        {
            CheckPodpis = false;
            _VendorID = vendorID;
            _ProductID = productID;
            _NIP_string = NIP;
            Device = new HumanInterfaceDevice(vendorID, productID);
            tworzenieNowegoPilota = true;

            int startIndexToWrite;
            EEPROM = GenerujDanePilota(out startIndexToWrite, typPilota, pilotKlawiszeEnum, serialDate, dataWaznosci, podpis, opis, akcje, manufactureKey, NIP);
            BOOTLOADER_EEPROM_Offset = startIndexToWrite;
        }

        /// <summary>
        /// Returns at once; the outcome arrives through FinishedEventHandler.
        /// </summary>
        public void StartSending()
        {
            Thread thread = new Thread(WyslijUstawienia);
            thread.Start();
        }
        /// <summary>
        /// Returns at once; once FinishedEventHandler fires with OperacjaZakonczonaPomyslnie true,
        /// GetReceivedValues can parse the data.
        /// </summary>
        public void StartReceiving()
        {
            Thread thread = new Thread(OdczytajUstawienia);
            thread.Start();
        }
        /// <summary>
        /// Builds a 236-byte image in fixed fields: type (index 0), serial (1–4), device key
        /// (5–12), expiry (13–14), klawiszePilota (15), two 16-byte Podpis slots (16–47), opis
        /// (48–79), 36 reserved zeros (80–115), per-type actions from 116, and a 15-byte block from
        /// 221 to the end.
        /// </summary>
        public byte[] GenerujDanePilota(out int startIndexToWrite,
                                              TypPilotaEnum typPilota,
                                              PilotKlawiszeEnum klawiszePilota,
                                              DateTime serialDate,
                                              DateTime? dataWaznosci,
                                              byte[] podpis,
                                              string opis,
                                              List<AkcjaPrzycisku> konfiguracja,
                                              byte[] manufactureKey,
                                              string NIP)
        {
            // The image is written from remote address 3, so buffer index n ends up at address n +
            // 3; GetReceivedValues and both check methods rely on that shift.
            startIndexToWrite = 3;
            WybranyPilotDoProgramowania = klawiszePilota;
            odczytPilota = false;

            #region Generate EEPROM data
            byte[] EEPROM_data_Opis;
            // Bytes not written stay 0, which is how empty action slots and a missing Podpis read
            // back.
            byte[] EEPROM_data = new byte[236];
            int EEPROM_indeks = 0;

            #region 1. TYP PILOTA
            EEPROM_data[EEPROM_indeks++] = (byte)typPilota;
            #endregion

            #region 2. SERIAL NUMBER
            // Packs 14 bits of six-second units since midnight, a 9-bit day of year and a 5-bit
            // year offset from 2018 into four bytes. For example, 2020-03-15 12:00:00 gives sec
            // 43200 / 6 = 7200 (0x1C20), day 75 and year 2, stored as 0x20, 0xDC, 0x12, 0x01. Only
            // years 2018 to 2049 survive the masks.
            int serial_year = (serialDate.Year) - 2018;
            int serial_days = serialDate.DayOfYear;
            int serial_sec = (int)(serialDate.TimeOfDay.TotalSeconds / 6);
            EEPROM_data[EEPROM_indeks++] = (byte)(serial_sec & 0xFF);
            EEPROM_data[EEPROM_indeks++] = (byte)(((serial_sec >> 8) & 0x3F) | ((serial_days << 6) & 0xC0));
            EEPROM_data[EEPROM_indeks++] = (byte)(((serial_days >> 2) & 0x7F) | ((serial_year << 7) & 0x80));
            EEPROM_data[EEPROM_indeks++] = (byte)((serial_year >> 1) & 0x0F);
            byte[] serial = new byte[4];
            Array.Copy(EEPROM_data, EEPROM_indeks - 4, serial, 0, 4);
            // The eight key bytes come from KeyGenerator applied to these four serial bytes and
            // manufactureKey, and are stored right after them.
            byte[] key = KeyGenerator.GenerateDeviceKey(serial, manufactureKey);
            for (int i = 0; i < 8; i++)
                EEPROM_data[EEPROM_indeks++] = key[i];
            #endregion

            #region 3. WAZNOSC
            // The first byte holds the month in the high nibble and the year minus 2018 in the low
            // nibble; the second holds the day of month in five bits. For example, 2025-07-31
            // gives 0x77, 0x1F, and the four-bit year covers 2018 to 2033.
            if (dataWaznosci != null)
            {
                serial_year = (dataWaznosci?.Year ?? 0) - 2018;
                serial_days = dataWaznosci?.Day ?? 0;
                int serial_month = dataWaznosci?.Month ?? 0;
                EEPROM_data[EEPROM_indeks++] = (byte)(((serial_month & 0x0F) << 4) | (serial_year & 0x0F));
                EEPROM_data[EEPROM_indeks++] = (byte)(serial_days & 0x1F);
            }
            else
            {
                // Two zero bytes are read back by GetReceivedValues as no expiry.
                EEPROM_data[EEPROM_indeks++] = 0;
                EEPROM_data[EEPROM_indeks++] = 0;
            }
            #endregion

            #region 4. KLAWISZE PILOTA
            EEPROM_data[EEPROM_indeks++] = (byte)klawiszePilota;
            #endregion

            #region 5. PODPISY
            // A null Podpis, or one shorter than 16 bytes, leaves the slot zero; the second
            // 16-byte slot is always skipped and stays zero.
            if (podpis != null)
                if (podpis.Length >= 16)
                    Array.Copy(podpis, 0, EEPROM_data, EEPROM_indeks, 16);
            EEPROM_indeks += 16;
            EEPROM_indeks += 16;
            #endregion

            #region 6. OPIS
            // Encoding.ASCII turns characters outside ASCII into '?'. The text is cut to 32 bytes
            // and padded with zeros, which GetReceivedValues trims off.
            EEPROM_data_Opis = Encoding.ASCII.GetBytes(opis ?? string.Empty);
            for (int i = 0; i < 32; i++)
                if (EEPROM_data_Opis.Length > i)
                    EEPROM_data[EEPROM_indeks++] = EEPROM_data_Opis[i];
                else
                    EEPROM_data[EEPROM_indeks++] = 0;
            #endregion

            #region 7. REZERWA
            for (int i = 0; i < 36; i++)
                EEPROM_data[EEPROM_indeks++] = 0;
            #endregion

            #region 8. KLASY PILOTÓW
            // Actions start at index 116, and the area before 221 holds 105 bytes.
            // GetReceivedValues reads 25 four-byte slots for ID and Serwisowy, 20 five-byte slots
            // for BlokujacyKalendarz and 5 slots of 21 bytes for BlokujacyPilota. Any other type
            // writes no actions.
            switch (typPilota)
            {
                case TypPilotaEnum.ID:
                    foreach (var akcja in konfiguracja)
                    {
                        // Each slot starts with the Klawisz byte, and a zero there is read back as
                        // an empty slot. Obiekt.Numer is stored low byte first.
                        EEPROM_data[EEPROM_indeks++] = (byte)akcja.Klawisz;
                        EEPROM_data[EEPROM_indeks++] = (byte)(akcja.Obiekt.Numer & 0xFF);
                        EEPROM_data[EEPROM_indeks++] = (byte)((akcja.Obiekt.Numer >> 8) & 0xFF);
                        EEPROM_data[EEPROM_indeks++] = (byte)akcja.Wjazd.Numer;
                    }
                    break;
                case TypPilotaEnum.Serwisowy:
                    foreach (var akcja in konfiguracja)
                    {
                        EEPROM_data[EEPROM_indeks++] = (byte)akcja.Klawisz;
                        // Serwisowy slots keep the object bytes zero, so Obiekt.Numer reads back
                        // as 0.
                        EEPROM_data[EEPROM_indeks++] = 0;
                        EEPROM_data[EEPROM_indeks++] = 0;
                        EEPROM_data[EEPROM_indeks++] = (byte)akcja.Wjazd.Numer;
                    }
                    break;
                case TypPilotaEnum.BlokujacyKalendarz:

                    foreach (var akcja in konfiguracja)
                    {
                        EEPROM_data[EEPROM_indeks++] = (byte)akcja.Klawisz;
                        EEPROM_data[EEPROM_indeks++] = (byte)(akcja.Obiekt.Numer & 0xFF);
                        EEPROM_data[EEPROM_indeks++] = (byte)((akcja.Obiekt.Numer >> 8) & 0xFF);
                        EEPROM_data[EEPROM_indeks++] = (byte)akcja.Wjazd.Numer;
                        // The fifth byte holds Funkcja_Blokuj_nOdblokuj as 1 or 0;
                        // GetReceivedValues counts the flag as set only when this byte is exactly
                        // 1.
                        EEPROM_data[EEPROM_indeks++] = (byte)(akcja.Funkcja_Blokuj_nOdblokuj ? 1 : 0);
                    }
                    break;
                case TypPilotaEnum.BlokujacyPilota:

                    foreach (var akcja in konfiguracja)
                    {
                        EEPROM_data[EEPROM_indeks++] = (byte)akcja.Klawisz;
                        EEPROM_data[EEPROM_indeks++] = (byte)(akcja.Obiekt.Numer & 0xFF);
                        EEPROM_data[EEPROM_indeks++] = (byte)((akcja.Obiekt.Numer >> 8) & 0xFF);
                        EEPROM_data[EEPROM_indeks++] = (byte)akcja.Wjazd.Numer;
                        EEPROM_data[EEPROM_indeks++] = (byte)(akcja.Funkcja_Blokuj_nOdblokuj ? 1 : 0);
                        // Appends 16 bytes of the action's Podpis after the flag byte, making 21
                        // bytes per slot, so each action needs a Podpis whose Bytes has at least
                        // 16 entries.
                        Array.Copy(akcja.Podpis.Bytes, 0, EEPROM_data, EEPROM_indeks, 16);
                        EEPROM_indeks += 16;
                    }
                    break;
            }
            #endregion

            #region 9. MANUFACTURE CHECK
            // Jumps to a fixed index however many action bytes were written. With the write offset
            // this is address 224 (0xE0), which Check_NIP reads, and the five bytes there come
            // from _NIP_string.
            EEPROM_indeks = 221;
            var dane = ManufacturerKeyGenerator.ConvertNIPStringToBytes(_NIP_string);
            EEPROM_data[EEPROM_indeks++] = dane[0];
            EEPROM_data[EEPROM_indeks++] = dane[1];
            EEPROM_data[EEPROM_indeks++] = dane[2];
            EEPROM_data[EEPROM_indeks++] = dane[3];
            EEPROM_data[EEPROM_indeks++] = dane[4];
            // Of the ten bytes after the NIP bytes, only the second varies: it is 1 for
            // PilotKlawiszeEnum._1 and 2 otherwise. The block ends at index 235, the last of the
            // 236 bytes.
            EEPROM_data[EEPROM_indeks++] = 1;
            if (klawiszePilota == PilotKlawiszeEnum._1)
                EEPROM_data[EEPROM_indeks++] = 1;
            else
                EEPROM_data[EEPROM_indeks++] = 2;
            EEPROM_data[EEPROM_indeks++] = 4;
            EEPROM_data[EEPROM_indeks++] = 8;
            EEPROM_data[EEPROM_indeks++] = 16;
            EEPROM_data[EEPROM_indeks++] = 32;
            EEPROM_data[EEPROM_indeks++] = 64;
            EEPROM_data[EEPROM_indeks++] = 128;
            EEPROM_data[EEPROM_indeks++] = 6;
            EEPROM_data[EEPROM_indeks++] = 4;
            #endregion

            return EEPROM_data;
            #endregion
        }
        /// <summary>
        /// Builds only the two expiry bytes, in the same encoding as the full overload;
        /// startIndexToWrite 16 places them over the expiry field of a full image.
        /// </summary>
        public byte[] GenerujDanePilota(out int startIndexToWrite, DateTime? dataWaznosci)
        {
            startIndexToWrite = 16;
            odczytPilota = false;

            #region Generate EEPROM data
            byte[] EEPROM_data = new byte[2];
            int EEPROM_indeks = 0;

            #region WAZNOSC
            if (dataWaznosci != null)
            {
                int serial_year = (dataWaznosci?.Year ?? 0) - 2018;
                int serial_days = dataWaznosci?.Day ?? 0;
                int serial_month = dataWaznosci?.Month ?? 0;
                EEPROM_data[EEPROM_indeks++] = (byte)(((serial_month & 0x0F) << 4) | (serial_year & 0x0F));
                EEPROM_data[EEPROM_indeks++] = (byte)(serial_days & 0x1F);
            }
            else
            {
                EEPROM_data[EEPROM_indeks++] = 0;
                EEPROM_data[EEPROM_indeks++] = 0;
            }
            #endregion
            return EEPROM_data;
            #endregion
        }
        /// <summary>
        /// Parses EEPROM by the layout of the full GenerujDanePilota, so it expects the 256 bytes
        /// from a read, in which image index n sits at n + 3. It throws when EEPROM is still null.
        /// </summary>
        public void GetReceivedValues(out TypPilotaEnum typPilota,
                                      out PilotKlawiszeEnum klawiszePilota,
                                      out DateTime? dataWaznosci,
                                      out Podpis podpis,
                                      out string opis,
                                      out ObservableCollection<AkcjaPrzycisku> akcje)
        {
            if (EEPROM == null)
                throw new Exception("No received data!");

            // Index 3 is where the image was written, so the type byte comes first.
            int EEPROM_indeks = 3;

            #region 1. TYP PILOTA
            typPilota = (TypPilotaEnum)EEPROM[EEPROM_indeks++];
            #endregion

            #region 2. SERIAL NUMBER
            DateTime? serial;
            // Four zero serial bytes give a null serial; the serial and the key are parsed here,
            // and the index still advances past both.
            if (EEPROM[EEPROM_indeks] == 0 && EEPROM[EEPROM_indeks + 1] == 0 && EEPROM[EEPROM_indeks + 2] == 0 && EEPROM[EEPROM_indeks + 3] == 0)
            {
                serial = null;
            }
            else
            {
                int serial_sec = EEPROM[EEPROM_indeks] * 6;
                serial_sec += (EEPROM[EEPROM_indeks + 1] << 8) & 0x3F00;
                // The day combines the top two bits of the second byte with seven bits of the
                // third. The year combines the top bit of the third byte with four bits of the
                // fourth, mirroring the packing in GenerujDanePilota.
                int serial_days = ((EEPROM[EEPROM_indeks + 1] & 0xC0) >> 6) | ((EEPROM[EEPROM_indeks + 2] & 0x7F) << 2);
                int serial_year = 2018 + ((EEPROM[EEPROM_indeks + 2] >> 7) | ((EEPROM[EEPROM_indeks + 3] & 0x0F) << 1));
                // Built as 1 January of that year plus days minus one, so day 75 of 2020 gives 15
                // March.
                serial = new DateTime(serial_year, 1, 1).AddDays(serial_days - 1).AddSeconds(serial_sec);
            }
            EEPROM_indeks += 4;

            #region KEY
            byte[] key = new byte[8];
            for (int i = 0; i < 8; i++)
                key[i] = EEPROM[EEPROM_indeks++];
            #endregion
            #endregion

            #region 3. WAZNOSC
            // 0x00 0x00 and the erased 0xFF 0xFF of a blank remote both mean no expiry.
            if ((EEPROM[EEPROM_indeks] == 0 && EEPROM[EEPROM_indeks + 1] == 0) || (EEPROM[EEPROM_indeks] == 0xFF && EEPROM[EEPROM_indeks + 1] == 0xFF))
            {
                dataWaznosci = null;
            }
            else
            {
                // For example, bytes 0x77 and 0x1F decode to 2025-07-31.
                int serial_year = 2018 + (EEPROM[EEPROM_indeks] & 0x0F);
                int serial_month = (EEPROM[EEPROM_indeks] & 0xF0) >> 4;
                int serial_days = (EEPROM[EEPROM_indeks + 1] & 0x1F);
                dataWaznosci = new DateTime(serial_year, serial_month, serial_days);
            }
            EEPROM_indeks += 2;
            #endregion

            #region 4. KLAWISZE PILOTA
            klawiszePilota = (PilotKlawiszeEnum)EEPROM[EEPROM_indeks];
            EEPROM_indeks++;
            #endregion

            #region 5. PODPISY
            byte[] temp = new byte[16];
            Array.Copy(EEPROM, EEPROM_indeks, temp, 0, 16);
            // Only the first 15 bytes decide: if all are zero the Podpis is null, otherwise all 16
            // bytes are kept.
            if (temp.Take(15).Max() > 0)
            {
                podpis = new Podpis();
                podpis.Bytes = temp;
            }
            else
            {
                podpis = null;
            }
            EEPROM_indeks += 16;
            // The second 16-byte slot is skipped unread.
            EEPROM_indeks += 16;
            #endregion

            #region 6. OPIS
            temp = new byte[32];
            Array.Copy(EEPROM, EEPROM_indeks, temp, 0, 32);
            opis = Encoding.ASCII.GetString(temp);
            // Trim removes zero padding at both ends only; zeros inside the text stay.
            opis = opis.Trim('\0');
            EEPROM_indeks += 32;
            #endregion

            #region 7. REZERWA
            // Skipping the reserved bytes puts the index at 119 (3 + 1 + 4 + 8 + 2 + 1 + 32 + 32 +
            // 36), which is image index 116, where the action slots start.
            EEPROM_indeks += 36;
            #endregion

            #region 8. KLASY PILOTÓW
            akcje = new ObservableCollection<AkcjaPrzycisku>();
            WybranyKlawiszEnum klawisz;
            int obiekt;
            int wjazd;
            switch (typPilota)
            {
                // ID and Serwisowy share four-byte slots. A slot whose first byte is 0 is skipped
                // whole, so gaps between actions are passed over and not returned.
                case TypPilotaEnum.ID:
                case TypPilotaEnum.Serwisowy:
                    for (int i = 0; i < 25; i++)
                        if (EEPROM[EEPROM_indeks] != 0)
                        {
                            klawisz = (WybranyKlawiszEnum)EEPROM[EEPROM_indeks++];
                            obiekt = EEPROM[EEPROM_indeks++];
                            // The object number is little-endian: bytes 0x34 and 0x12 give 0x1234.
                            obiekt += (EEPROM[EEPROM_indeks++] << 8);
                            wjazd = EEPROM[EEPROM_indeks++];
                            akcje.Add(new AkcjaPrzycisku
                            {
                                Klawisz = klawisz,
                                Obiekt = new Obiekt { Numer = (ushort)obiekt },
                                Wjazd = new Wjazd { Numer = (byte)wjazd },
                            });
                        }
                        else
                        {
                            EEPROM_indeks += 4;
                        }
                    break;
                // Five 21-byte slots, each holding the key, a two-byte object, Wjazd, a flag byte
                // whose bit 0 is Funkcja_Blokuj_nOdblokuj, and then 16 Podpis bytes.
                case TypPilotaEnum.BlokujacyPilota:
                    bool funkcja;
                    RodzajPodpisu rodzaj;
                    byte[] podpis_bytes;
                    Podpis podpisObj;
                    for (int i = 0; i < 5; i++)
                        if (EEPROM[EEPROM_indeks] != 0)
                        {
                            klawisz = (WybranyKlawiszEnum)EEPROM[EEPROM_indeks++];
                            obiekt = EEPROM[EEPROM_indeks++];
                            obiekt += (EEPROM[EEPROM_indeks++] << 8);
                            wjazd = EEPROM[EEPROM_indeks++];
                            funkcja = ((EEPROM[EEPROM_indeks] & 0x01) == 1);
                            rodzaj = (RodzajPodpisu)(EEPROM[EEPROM_indeks++] >> 1);
                            podpis_bytes = new byte[16];
                            for (int j = 0; j < 16; j++)
                                podpis_bytes[j] = EEPROM[EEPROM_indeks++];
                            podpisObj = new Podpis();
                            podpisObj.Bytes = podpis_bytes;
                            akcje.Add(new AkcjaPrzycisku
                            {
                                Klawisz = klawisz,
                                Obiekt = new Obiekt { Numer = (ushort)obiekt },
                                Wjazd = new Wjazd { Numer = (byte)wjazd },
                                Podpis = podpisObj,
                                Funkcja_Blokuj_nOdblokuj = funkcja
                            });
                        }
                        else
                        {
                            EEPROM_indeks += 21;
                        }
                    break;
                case TypPilotaEnum.BlokujacyKalendarz:
                    // Twenty five-byte slots; the flag is true only when its byte is exactly 1.
                    for (int i = 0; i < 20; i++)
                        if (EEPROM[EEPROM_indeks] != 0)
                        {
                            klawisz = (WybranyKlawiszEnum)EEPROM[EEPROM_indeks++];
                            obiekt = EEPROM[EEPROM_indeks++];
                            obiekt += (EEPROM[EEPROM_indeks++] << 8);
                            wjazd = EEPROM[EEPROM_indeks++];
                            funkcja = EEPROM[EEPROM_indeks++] == 1;
                            akcje.Add(new AkcjaPrzycisku
                            {
                                Klawisz = klawisz,
                                Obiekt = new Obiekt { Numer = (ushort)obiekt },
                                Wjazd = new Wjazd { Numer = (byte)wjazd },
                                Funkcja_Blokuj_nOdblokuj = funkcja
                            });
                        }
                        else
                        {
                            EEPROM_indeks += 5;
                        }
                    break;
            }
            #endregion
        }
        /// <summary>
        /// Runs on the StartSending thread: connects, sets the radio to Radio._27MHz_Repeater,
        /// clears ErrorCode, searches and then writes. Both outcomes raise FinishedEventHandler and
        /// then CloseProgressBarEventHandler, and only a successful write sets
        /// OperacjaZakonczonaPomyslnie.
        /// </summary>
        private void WyslijUstawienia()
        {
            OperacjaZakonczonaPomyslnie = false;
            Device.Connect();
            UstawieniaPuszki.ZmienRadio(Device, Radio._27MHz_Repeater);
            ErrorCode = TransmitionWithPilotErrorCode.None;

            if (SzukajPilota())
            {
                if (PrzeslijDaneDoPilota_Dwuklik_Bootloader())
                {
                    OperacjaZakonczonaPomyslnie = true;
                    FinishedEventHandler?.Invoke(this, null);
                    CloseProgressBarEventHandler?.Invoke(null, null);
                    return;
                }
            }

            FinishedEventHandler?.Invoke(this, null);
            CloseProgressBarEventHandler?.Invoke(null, null);
        }
        /// <summary>
        /// Runs on the StartReceiving thread. odczytPilota is set before the search so that
        /// Szukaj_CMOSTEK_Dwuklik_Bootloader accepts a remote of any model.
        /// </summary>
        private void OdczytajUstawienia()
        {
            OperacjaZakonczonaPomyslnie = false;
            odczytPilota = true;

            Device.Connect();
            UstawieniaPuszki.ZmienRadio(Device, Radio._27MHz_Repeater);
            if (SzukajPilota())
            {
                if (WczytajDaneZPilota_Dwuklik_Bootloader())
                {
                    OperacjaZakonczonaPomyslnie = true;
                }
            }
            FinishedEventHandler?.Invoke(this, null);
            CloseProgressBarEventHandler(null, null);
        }
        /// <summary>
        /// One search pass: sets the READ_ID timeout, loads the WybudzeniePilota registers, sends
        /// PaczkaWybudzajacaPilota and then makes up to three READ_ID attempts. It returns false
        /// with ErrorCode unchanged when nothing answers, so SzukajPilota keeps going, but sets
        /// DifferentRemoteModel when a remote answers with the wrong bit count.
        /// </summary>
        private bool Szukaj_CMOSTEK_Dwuklik_Bootloader()
        {
            //Configure TimeOut:
            UstawieniaPuszki.ZmienTimeOut(Device, BOOTLOADER_TimeOut_Read_ID);

            //Set Bootloader FrequencyConfig:
            FunkcjePuszki.UstawRejestryRadia(Device, UstawieniaBootloader.WybudzeniePilota);

            //Send preamble:
            FunkcjePuszki.WyslijPakietNACK(Device, UstawieniaBootloader.PaczkaWybudzajacaPilota);

            byte[] response_data = null;
            // Each attempt first switches to the Transmisja_Popsuta registers and sends four
            // 30-byte packets of 0xFF without waiting for an ACK. It then switches back to
            // Transmisja before sending READ_ID.
            for (int i = 0; i < BOOTLOADER_LiczbaProbPoczatkuTransmisji_Pakiet; i++)
            {
                FunkcjePuszki.UstawRejestryRadia(Device, UstawieniaBootloader.Transmisja_Popsuta);
                FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                FunkcjePuszki.UstawRejestryRadia(Device, UstawieniaBootloader.Transmisja);

                if (FunkcjePuszki.WyslijPakietACK(Device, new byte[] { (byte)BootloaderCommand.COMMAND_READ_ID, 0, 0 }, ref response_data) == RezultatFunkcji.Powodzenie)
                {
                    // Response byte 1 is used as a mask whose set bits are counted; bytes 3 and 4
                    // are only logged.
                    Byte ID_H = response_data[3];
                    Byte ID_L = response_data[4];
                    Byte applicationArgument = response_data[1];
                    Console.WriteLine("Wykryty Pilota: ID_H: {0}, ID_L: {1}, applicationArgument: {2}", ID_H, ID_L, applicationArgument);

                    if (odczytPilota)
                        return true;

                    if (aktualizacjaDatyWaznosci_NieSprawdzajModeluPilota)
                        return true;

                    // For example, applicationArgument 0x0F has four bits set and matches _4g or
                    // _4l; _1 and _2 both need exactly two bits.
                    int iloscKlawiszy = 0;
                    for (int bit = 0; bit < 8; bit++)
                        if ((applicationArgument & (1 << bit)) != 0)
                            iloscKlawiszy++;
                    if (WybranyPilotDoProgramowania == PilotKlawiszeEnum._1 && iloscKlawiszy == 2)
                        return true;
                    if (WybranyPilotDoProgramowania == PilotKlawiszeEnum._2 && iloscKlawiszy == 2)
                        return true;
                    if ((WybranyPilotDoProgramowania == PilotKlawiszeEnum._3g || WybranyPilotDoProgramowania == PilotKlawiszeEnum._3l) && iloscKlawiszy == 3)
                        return true;
                    if ((WybranyPilotDoProgramowania == PilotKlawiszeEnum._4g || WybranyPilotDoProgramowania == PilotKlawiszeEnum._4l) && iloscKlawiszy == 4)
                        return true;
                    if (WybranyPilotDoProgramowania == PilotKlawiszeEnum._6g && iloscKlawiszy == 6)
                        return true;

                    ErrorCode = TransmitionWithPilotErrorCode.DifferentRemoteModel;
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Makes up to ten passes, each starting with a radio reset. A remote that answers is
        /// accepted at once when a new one is being created; otherwise its NIP must match or be
        /// blank, and if CheckPodpis is set it must hold a Podpis. A pass that found nothing but
        /// left ErrorCode set, such as DifferentRemoteModel, ends the search early.
        /// </summary>
        private bool SzukajPilota()
        {
            for (int i = 0; i < BOOTLOADER_LiczbaProbPoczatkuTransmisji; i++)
            {
                FunkcjePuszki.ResetujRadio(Device);
                if (Szukaj_CMOSTEK_Dwuklik_Bootloader())
                {
                    if (!tworzenieNowegoPilota)
                    {
                        if (Check_NIP())
                        {

                            bool czyJestPodpis = Check_IfThereIsThePodpis();
                            if (CheckPodpis)
                            {
                                if (czyJestPodpis)
                                {
                                    return true;
                                }
                                else
                                {
                                    ErrorCode = TransmitionWithPilotErrorCode.PilotNieMaPodpisu;
                                    return false;
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            ErrorCode = TransmitionWithPilotErrorCode.NotYourNIP;
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if (ErrorCode != TransmitionWithPilotErrorCode.None)
                    {
                        return false;
                    }
                }
            }
            // Reached only when every pass found no remote and set no other error.
            ErrorCode = TransmitionWithPilotErrorCode.NoPilotDetected;
            return false;
        }
        /// <summary>
        /// Reads from address 0xE0, which is image index 221 plus the write offset 3, and compares
        /// the five bytes after the three-byte reply header with the NIP bytes. A reply that
        /// matches neither the NIP nor all 0xFF does not end the loop, so the read repeats up to
        /// BOOTLOADER_LiczbaProbPaczki times before returning false.
        /// </summary>
        private bool Check_NIP()
        {
            byte[] CHECK_NIP = new byte[] { (byte)BootloaderCommand.COMMAND_Read_EEPROM, 0xE0, 0 };
            UstawieniaPuszki.ZmienTimeOut(Device, BOOTLOADER_TimeOut_Read_EEPROM);

            byte[] dane = null;
            for (int i = 0; i < BOOTLOADER_LiczbaProbPaczki; i++)
            {
                //Request for data
                if (FunkcjePuszki.WyslijPakietACK(Device, CHECK_NIP, ref dane) == RezultatFunkcji.Powodzenie)
                {
                    //Get data
                    var dane_nip_w_pilocie = ManufacturerKeyGenerator.ConvertNIPStringToBytes(_NIP_string);
                    int index = 3;
                    if (dane.Skip(index).Take(5).ToArray().SequenceEqual(dane_nip_w_pilocie))
                    {
                        return true;
                    }

                    // All 0xFF, as in the erased memory of a blank remote, is accepted as well.
                    if (dane.Skip(index).Take(5).SequenceEqual(new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff }))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Reads from address 3, so dane[n] holds address n and dane[19] is the first Podpis byte
        /// of a full image. The first successful reply fills the three Odczytany properties and
        /// decides the result: true if any of the first 15 Podpis bytes is neither 0 nor 0xFF.
        /// </summary>
        private bool Check_IfThereIsThePodpis()
        {
            byte[] CHECK_PODPIS = new byte[] { (byte)BootloaderCommand.COMMAND_Read_EEPROM, 0x03, 0 };
            UstawieniaPuszki.ZmienTimeOut(Device, BOOTLOADER_TimeOut_Read_EEPROM);

            byte[] dane = null;
            for (int i = 0; i < BOOTLOADER_LiczbaProbPaczki; i++)
            {
                //Request for data
                if (FunkcjePuszki.WyslijPakietACK(Device, CHECK_PODPIS, ref dane) == RezultatFunkcji.Powodzenie)
                {
                    //Get data
                    byte[] dane_podpis_w_pilocie = dane.Skip(19).Take(15).ToArray();

                    OdczytanyTypPilota = (TypPilotaEnum)dane[3];
                    OdczytanySerialPilota = dane.Skip(4).Take(4).ToArray();
                    OdczytanyPodpisPilota = new Podpis();
                    OdczytanyPodpisPilota.Bytes = dane.Skip(19).Take(16).ToArray();

                    foreach (var b in dane_podpis_w_pilocie)
                    {
                        if (b != 0 && b != 255)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Turns EEPROM into a stack of commands and sends them one by one, each with up to 50
        /// tries. Because a Stack pops in reverse, the tail chunk goes first, the full 32-byte
        /// chunks follow from the highest address down, and the WRITE_CONFIG command pushed first
        /// is sent last.
        /// </summary>
        private bool PrzeslijDaneDoPilota_Dwuklik_Bootloader()
        {
            //Save TimeOut
            ushort actuallTimeOut = BOOTLOADER_TimeOut_Read_ID;

            #region Prepare commands
            Stack<byte[]> BOOTLOADER_Command_WriteEEPROM = new Stack<byte[]>();

            //Enter to bootloader mode
            BOOTLOADER_Command_WriteEEPROM.Push(new byte[] { (byte)BootloaderCommand.COMMAND_WRITE_CONFIG, 0, 0 });

            double logSteps;

            byte[] data;

            // For the 236-byte image, i runs from 0 to 192, giving seven chunks that cover indices
            // 0–223; for the two-byte expiry image this loop does not run.
            for (int i = 0; i < EEPROM.Length - 32; i += 32)
            {
                // Command layout: command byte, address byte (offset plus i, for example 3 + 192 =
                // 195), a zero byte, then the data.
                data = new byte[3 + 32];
                data[0] = (byte)BootloaderCommand.COMMAND_WRITE_EEPROM;

                //Set EEPROM Offset
                data[1] = (byte)(BOOTLOADER_EEPROM_Offset + i);

                //Package data
                for (int j = 0; j < 32; j++)
                    data[3 + j] = EEPROM[i + j];

                //Send command:
                BOOTLOADER_Command_WriteEEPROM.Push(data);
            }

            //Write last bytes:
            int start = 32 * (EEPROM.Length / 32);
            // The tail carries the remainder: 236 % 32 = 12 bytes from index 224, sent to address
            // 227, or both expiry bytes sent to address 16.
            data = new byte[3 + EEPROM.Length % 32];
            data[0] = (byte)BootloaderCommand.COMMAND_WRITE_EEPROM;
            data[1] = (byte)(BOOTLOADER_EEPROM_Offset + start);
            for (int j = 0; j < EEPROM.Length % 32; j++)
                data[3 + j] = EEPROM[start + j];

            BOOTLOADER_Command_WriteEEPROM.Push(data);
            // The total command count drives the progress fraction: 1 + 7 + 1 = 9 for a full image
            // and 2 for an expiry update.
            logSteps = BOOTLOADER_Command_WriteEEPROM.Count();
            #endregion

            #region Send prepered commands
            while (BOOTLOADER_Command_WriteEEPROM.Count() > 0)
            {
                byte[] command = BOOTLOADER_Command_WriteEEPROM.Pop();
                // A timeout is sent to the device only when the command's value differs from the
                // last one tracked here, which starts at the READ_ID value; commands not listed
                // keep the current value.
                ushort newTimeOut = actuallTimeOut;
                switch ((BootloaderCommand)command[0])
                {
                    //Enter to bootloader mode
                    case BootloaderCommand.COMMAND_READ_ID: newTimeOut = BOOTLOADER_TimeOut_Read_ID; break;

                    //Erase page
                    case BootloaderCommand.COMMAND_ERASE: newTimeOut = BOOTLOADER_TimeOut_Erase; break;

                    //Config
                    case BootloaderCommand.COMMAND_WRITE_FLASH: newTimeOut = BOOTLOADER_TimeOut_WriteFlash; break;
                    case BootloaderCommand.COMMAND_WRITE_CONFIG: newTimeOut = BOOTLOADER_TimeOut_WriteConfig; break;

                    //Write buffer
                    case BootloaderCommand.COMMAND_WRITE_EEPROM: newTimeOut = BOOTLOADER_TimeOut_WriteEEPROM; break;
                    case BootloaderCommand.COMMAND_ACCEPT_EEPROM: newTimeOut = BOOTLOADER_TimeOut_AcceptEEPROM; break;
                    case BootloaderCommand.COMMAND_Read_EEPROM: newTimeOut = BOOTLOADER_TimeOut_Read_EEPROM; break;
                }

                //Configure TimeOut:
                if (newTimeOut != actuallTimeOut)
                    UstawieniaPuszki.ZmienTimeOut(Device, newTimeOut);
                actuallTimeOut = newTimeOut;

                bool sukces = false;
                byte[] bootloaderResponse = null;
                for (int i = 0; i < BOOTLOADER_LiczbaProbPaczki; i++)
                {
                    // Every retry after the first repeats the register switch and 0xFF burst used
                    // in the search, with three packets instead of four.
                    if (i > 0)
                    {
                        FunkcjePuszki.UstawRejestryRadia(Device, UstawieniaBootloader.Transmisja_Popsuta);
                        FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                        FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                        FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                        FunkcjePuszki.UstawRejestryRadia(Device, UstawieniaBootloader.Transmisja);
                    }

                    if (FunkcjePuszki.WyslijPakietACK(Device, command, ref bootloaderResponse) == RezultatFunkcji.Powodzenie)
                    {
                        sukces = true;
                        break;
                    }
                }

                // A command that fails every try stops the loop; commands already acknowledged are
                // not undone.
                if (!sukces)
                {
                    ErrorCode = TransmitionWithPilotErrorCode.DataTransmitionError;
                    return false;
                }

                // For example, after the first of nine commands, eight remain and the fraction is
                // (9 − 8) / 9 ≈ 0.11.
                UpdateProgressBarEventHandler?.Invoke((logSteps - BOOTLOADER_Command_WriteEEPROM.Count()) / logSteps, null);
            }
            #endregion

            return true;
        }
        /// <summary>
        /// Replaces EEPROM with a new 256-byte buffer and fills it in eight 32-byte blocks from
        /// addresses 0, 32 and so on up to 224. A block that fails every try returns false with
        /// DataTransmitionError and leaves the buffer partly filled.
        /// </summary>
        private bool WczytajDaneZPilota_Dwuklik_Bootloader()
        {
            EEPROM = new byte[256];

            //Configure TimeOut:
            UstawieniaPuszki.ZmienTimeOut(Device, BOOTLOADER_TimeOut_Read_EEPROM);

            #region Send prepered commands
            byte[] bootloaderResponse = null;
            for (int i = 0; i < 256; i += 32)
            {
                // The third command byte stays 0, as in the write commands.
                byte[] command = new byte[] { (byte)BootloaderCommand.COMMAND_Read_EEPROM, (byte)(i), 0 };

                bool sukces = false;
                for (int trys = 0; trys < BOOTLOADER_LiczbaProbPaczki; trys++)
                {
                    if (trys > 0)
                    {
                        FunkcjePuszki.UstawRejestryRadia(Device, UstawieniaBootloader.Transmisja_Popsuta);
                        FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                        FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                        FunkcjePuszki.WyslijPakietNACK(Device, new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff });
                        FunkcjePuszki.UstawRejestryRadia(Device, UstawieniaBootloader.Transmisja);
                    }

                    if (FunkcjePuszki.WyslijPakietACK(Device, command, ref bootloaderResponse) == RezultatFunkcji.Powodzenie)
                    {
                        // The first three reply bytes are skipped, and reply bytes 3 to 34 fill
                        // addresses i to i + 31.
                        for (int j = 0; j < 32; j++)
                            EEPROM[i + j] = bootloaderResponse[j + 1 + 2];

                        // Progress is 32 / 256 = 0.125 after the first block and 1.0 after the
                        // eighth.
                        UpdateProgressBarEventHandler?.Invoke(((double)(i + 32) / (256)), null);

                        sukces = true;
                        break;
                    }
                }

                if (!sukces)
                {
                    ErrorCode = TransmitionWithPilotErrorCode.DataTransmitionError;
                    return false;
                }
            }
            #endregion

            return true;
        }
    }
}
