/*
 * Models one radio receiver reached through a HID radio interface: its identity, name, PIN,
 * settings and list of remotes, and the calls that move them to and from the receiver's numbered
 * registers. Register reads go through Odczytaj and writes through Zapisz, each addressed by
 * RejestryOdbiornika values. Remote-list and backup commands work differently: they write a
 * command byte to address 0xFFFF and take their data from the reply after its first 14 bytes.
 * Wczytaj reads two register blocks plus the name and merges them into an image indexed by
 * register number, which Import unpacks. Przeslij goes the other way, with Export packing the
 * properties into such an image and sending it from the clock registers onward. Every device call
 * passes the static Klasa together with this instance's ID_Byte.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using UrzadzenieHID;
using WspolneKlasy;

namespace VallaDor.Models
{
    /// <summary>
    /// Prism's BindableBase is the base, so each SetProperty raises PropertyChanged only when the
    /// new value differs. For byte[] properties that comparison is by reference, so assigning a
    /// different array with the same content still notifies.
    /// </summary>
    public class Odbiornik : BindableBase
    {
        /// <summary>
        /// These timeouts are static and shared by all receivers. ZapiszKopieOdbiornika uses
        /// WritingTimeOut_ms to drop the box timeout back down after the long erase command.
        /// </summary>
        [JsonIgnore]
        public static ushort SearchingTimeOutWybudzanie_ms = 150;
        [JsonIgnore]
        public static ushort SearchingTimeOutAnswer_ms    = 7;
        [JsonIgnore]
        public static ushort WritingTimeOut_ms            = 200;
        [JsonIgnore]
        public static ushort ReadingTimeOut_ms            = 200;


        /// <summary>
        /// Address/value pairs for registers of the radio's FSK/OOK register set. The array is
        /// static and its entries are mutable objects, so changing one changes it for every
        /// receiver.
        /// </summary>
        [JsonIgnore]
        public static UstawienieRejestru[] konfiguracjaRadiaSerwisowa = new UstawienieRejestru[]
        {
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_OPMODE, Wartosc = 0x01 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_BITRATEMSB, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_BITRATELSB, Wartosc = 0xD5 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_FDEVMSB, Wartosc = 0x09 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_FDEVLSB, Wartosc = 0x9A },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_FRFMSB, Wartosc = 0x6C },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_FRFMID, Wartosc = 0x40 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_FRFLSB, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PACONFIG, Wartosc = 0xFF },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PARAMP, Wartosc = 0x19 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_OCP, Wartosc = 0x0B },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_LNA, Wartosc = 0x20 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_RXCONFIG, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_RSSICONFIG, Wartosc = 0x02 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_RSSICOLLISION, Wartosc = 0x0A },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_RSSITHRESH, Wartosc = 0x6C },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_RXBW, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_AFCBW, Wartosc = 0x0B },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_OOKPEAK, Wartosc = 0x28 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_OOKFIX, Wartosc = 0x0C },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_OOKAVG, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_AFCFEI, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PREAMBLEDETECT, Wartosc = 0x40 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_RXTIMEOUT1, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_RXTIMEOUT2, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_RXDELAY, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_OSC, Wartosc = 0x05 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PREAMBLEMSB, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PREAMBLELSB, Wartosc = 0x03 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCCONFIG, Wartosc = 0x93 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCVALUE1, Wartosc = 0x33 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCVALUE2, Wartosc = 0x81 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCVALUE3, Wartosc = 0x7E },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCVALUE4, Wartosc = 0x96 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCVALUE5, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCVALUE6, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCVALUE7, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SYNCVALUE8, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PACKETCONFIG1, Wartosc = 0xD0 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PACKETCONFIG2, Wartosc = 0x40 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PAYLOADLENGTH, Wartosc = 0x42 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_NODEADRS, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_BROADCASTADRS, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_FIFOTHRESH, Wartosc = 0x8F },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SEQCONFIG1, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_SEQCONFIG2, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_TIMERRESOL, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_TIMER1COEF, Wartosc = 0xF5 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_TIMER2COEF, Wartosc = 0x20 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_IMAGECAL, Wartosc = 0x02 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_LOWBAT, Wartosc = 0x02 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_DIOMAPPING1, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_DIOMAPPING2, Wartosc = 0x00 },
            new UstawienieRejestru() { Adres = ObslugaPuszki.RejestryRadia_FSK_OOK.REG_PADAC, Wartosc = 0x87 },
        };


        private bool _Virtual;
        /// <summary>
        /// Setting Virtual also sets nVirtual to its negation. Only Virtual is serialized, and on
        /// deserialization nVirtual is rebuilt through this setter.
        /// </summary>
        public bool Virtual { get { return _Virtual; } set { SetProperty<bool>(ref this._Virtual, value); nVirtual = !Virtual; } }
        [JsonIgnore]
        public bool nVirtual { get { return _nVirtual; } set { SetProperty<bool>(ref this._nVirtual, value); } }
        private bool _nVirtual;

        [JsonIgnore]
        public byte[] ID_Byte { get { return _ID_Byte; } set { SetProperty<byte[]>(ref this._ID_Byte, value); RaisePropertyChanged("ID"); } }
        private byte[] _ID_Byte;
        [JsonIgnore]
        public string ID { get { return Virtual ? "-----------" : BitConverter.ToString(ID_Byte); } }

        [JsonIgnore]
        public byte[] Nazwa_Byte { get { return _Nazwa_Byte; } set { SetProperty<byte[]>(ref this._Nazwa_Byte, value); RaisePropertyChanged("Nazwa"); } }
        /// <summary>
        /// Unlike Nazwa_Byte, this is serialized, so the name is saved as a string. The setter goes
        /// through Nazwa_Byte, which raises "Nazwa". The getter needs Nazwa_Byte to be non-null,
        /// and every constructor sets it.
        /// </summary>
        public string Nazwa
        {
            get { return Encoding.UTF8.GetString(Nazwa_Byte); }
            set { Nazwa_Byte = Encoding.UTF8.GetBytes(value); }
        }
        [JsonIgnore]
        public const int NazwaMaxLength = 20;
        private byte[] _Nazwa_Byte;

        [JsonIgnore]
        public byte[] NazwaNew_Byte { get { return _NazwaNew_Byte; } set { SetProperty<byte[]>(ref this._NazwaNew_Byte, value); RaisePropertyChanged("NazwaNew"); } }
        [JsonIgnore]
        public string NazwaNew
        {
            get { return Encoding.UTF8.GetString(NazwaNew_Byte); }
            set
            {
                // This cuts whole characters until the encoded name fits NazwaMaxLength bytes, so
                // "ł" counts as two. ZapiszNazwe later pads the encoded bytes with spaces to
                // NazwaMaxLength.
                while (Encoding.UTF8.GetByteCount(value) > NazwaMaxLength)
                    value = value.Substring(0, value.Length - 1);
                NazwaNew_Byte = Encoding.UTF8.GetBytes(value);
            }
        }
        private byte[] _NazwaNew_Byte;

        [JsonIgnore]
        public byte[] PIN = new byte[] { 0x01, 0x02, 0x03, 0x04 };
        [JsonIgnore]
        public byte[] PINnew = new byte[] { 0x00, 0x00, 0x00, 0x00 };

        //konfig
        public Przycisk_Wjazd Wjazd { get { return _Wjazd; } set { SetProperty<Przycisk_Wjazd>(ref this._Wjazd, value); } }
        private Przycisk_Wjazd _Wjazd = new Przycisk_Wjazd();
        public KonfiguracjaPrzekaznika KonfiguracjaPrzekaznika { get { return _KonfiguracjaPrzekaznika; } set { SetProperty<KonfiguracjaPrzekaznika>(ref this._KonfiguracjaPrzekaznika, value); } }
        private KonfiguracjaPrzekaznika _KonfiguracjaPrzekaznika = new KonfiguracjaPrzekaznika();

        /// <summary>
        /// Import keeps only bits 0–1 of register ReakcjaNaSlabaBaterie, so values read back are
        /// 0..3. Export writes this value as the base of that byte and then ORs the other fields
        /// into it.
        /// </summary>
        public int AwariaBaterii { get { return _AwariaBaterii; } set { SetProperty<int>(ref this._AwariaBaterii, value); } }
        private int _AwariaBaterii = 0;
        /// <summary>
        /// Stored as bit 7 of the same register as AwariaBaterii.
        /// </summary>
        public bool OpoznionaReakcjaNaPiloty { get { return _OpoznionaReakcjaNaPiloty; } set { SetProperty<bool>(ref this._OpoznionaReakcjaNaPiloty, value); } }
        private bool _OpoznionaReakcjaNaPiloty = false;
        public string OpoznionaReakcjaNaPiloty_Czas
        {
            get { return _OpoznionaReakcjaNaPiloty_Czas; }
            set
            {
                // Only digits are kept, so "1a5" becomes "15". An empty result stores an empty
                // string, which Export sends as a stored "0" would be, that is 3.
                value = new string(value.ToArray().Where(c => char.IsDigit(c)).ToArray());
                if (value == null || value == string.Empty)
                {
                    SetProperty<string>(ref this._OpoznionaReakcjaNaPiloty_Czas, string.Empty);
                }
                else
                {
                    try
                    {
                        int val = int.Parse(value);
                        if (val > 30) val = 30;
                        if (val == 0) val = 3;
                        SetProperty<string>(ref this._OpoznionaReakcjaNaPiloty_Czas, val.ToString());
                    }
                    catch
                    {
                        SetProperty<string>(ref this._OpoznionaReakcjaNaPiloty_Czas, string.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// The default "10" is sent as 10 &lt;&lt; 2 = 0x28 in bits 2–6 of register
        /// ReakcjaNaSlabaBaterie. The clamp at 30 keeps the value inside those five bits.
        /// </summary>
        private string _OpoznionaReakcjaNaPiloty_Czas = "10";
        /// <summary>
        /// Bit 7 of register SposobPodtrzymaniaOtwarcia set means StalyStan, and clear means
        /// Impulsowy.
        /// </summary>
        public Kalendarz_RodzajPrzytrzymywaniaSygnalu RodzajPrzytrzymywaniaSygnalu { get { return _RodzajPrzytrzymywaniaSygnalu; } set { SetProperty<Kalendarz_RodzajPrzytrzymywaniaSygnalu>(ref this._RodzajPrzytrzymywaniaSygnalu, value); } }
        private Kalendarz_RodzajPrzytrzymywaniaSygnalu _RodzajPrzytrzymywaniaSygnalu = Kalendarz_RodzajPrzytrzymywaniaSygnalu.StalyStan;
        public string OkresImpulsow
        {
            get { return _OkresImpulsow; }
            set
            {
                // Same digit filter as OpoznionaReakcjaNaPiloty_Czas. The range here is 1..60, so
                // "0" becomes "1" and "99" becomes "60"; Export sends an empty value as 1.
                value = new string(value.ToArray().Where(c => char.IsDigit(c)).ToArray());
                if (value == null || value == string.Empty)
                {
                    SetProperty<string>(ref this._OkresImpulsow, string.Empty);
                }
                else
                {
                    try
                    {
                        int val = int.Parse(value);
                        if (val > 60) val = 60;
                        if (val == 0) val = 1;
                        SetProperty<string>(ref this._OkresImpulsow, val.ToString());
                    }
                    catch
                    {
                        SetProperty<string>(ref this._OkresImpulsow, string.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// The default "30" is sent in bits 0–5 of register SposobPodtrzymaniaOtwarcia. The clamp
        /// at 60 keeps it inside six bits.
        /// </summary>
        private string _OkresImpulsow = "30";
        public Kalendarz Kalendarz { get { return _Kalendarz; } set { SetProperty<Kalendarz>(ref this._Kalendarz, value); } }
        private Kalendarz _Kalendarz = new Kalendarz();
        [JsonIgnore]
        public ObservableCollection<OdczytanyPilotOdbiornika> ListaPilotow { get { return _ListaPilotow; } set { SetProperty<ObservableCollection<OdczytanyPilotOdbiornika>>(ref this._ListaPilotow, value); } }
        private ObservableCollection<OdczytanyPilotOdbiornika> _ListaPilotow;
        [JsonIgnore]
        public OdczytanyPilotOdbiornika WybranyPilot { get { return _WybranyPilot; } set { SetProperty<OdczytanyPilotOdbiornika>(ref this._WybranyPilot, value); } }
        private OdczytanyPilotOdbiornika _WybranyPilot = new OdczytanyPilotOdbiornika();
        /// <summary>
        /// Import fills this from registers 27 (low byte) and 28 (high byte).
        /// </summary>
        public int LiczbaZarejestrowanychPilotow { get { return _LiczbaZarejestrowanychPilotow; } set { SetProperty<int>(ref this._LiczbaZarejestrowanychPilotow, value); } }
        private int _LiczbaZarejestrowanychPilotow;

        [JsonIgnore]
        public byte[] ManufacturerKey { get { return _ManufacturerKey; } set { SetProperty<byte[]>(ref this._ManufacturerKey, value); } }
        [JsonIgnore]
        public byte[] ManufacturerNIP { get { return _ManufacturerNIP; } set { SetProperty<byte[]>(ref this._ManufacturerNIP, value); } }
        private byte[] _ManufacturerKey = new byte[8];
        private byte[] _ManufacturerNIP = new byte[5];




        /// <summary>
        /// Device class bytes sent with every register call, and placed at bytes 5–6 of the wake
        /// frame in WybudzID.
        /// </summary>
        public static byte[] Klasa = new byte[] { 0x03, 0x00 };



        /// <summary>
        /// Receiver register addresses. The same numbers serve as indices into the register images
        /// built by Wczytaj and Export. Two-byte values are stored low byte first.
        /// </summary>
        private enum RejestryOdbiornika : int
        {
            DostepZablokowanyPinem          = 0,

            NazwaASCII_0       = 1,
            NazwaASCII_1       = 2,
            NazwaASCII_2       = 3,
            NazwaASCII_3       = 4,
            NazwaASCII_4       = 5,
            NazwaASCII_5       = 6,
            NazwaASCII_6       = 7,
            NazwaASCII_7       = 8,
            NazwaASCII_8       = 9,
            NazwaASCII_9       = 10,
            NazwaASCII_10      = 11,
            NazwaASCII_11      = 12,
            NazwaASCII_12      = 13,
            NazwaASCII_13      = 14,
            NazwaASCII_14      = 15,
            NazwaASCII_15      = 16,
            NazwaASCII_16      = 17,
            NazwaASCII_17      = 18,
            NazwaASCII_18      = 19,
            NazwaASCII_19      = 20,

            CheckPIN_LSB                    = 21,
            CheckPIN_MSB                    = 22,
            SzyfrowanieSeed_0               = 23,
            SzyfrowanieSeed_1               = 24,
            SzyfrowanieSeed_2               = 25,
            SzyfrowanieSeed_3               = 26,
            LiczbaZarejestrowanychPilotow_LSB      = 27,
            LiczbaZarejestrowanychPilotow_MSB      = 28,
            SetPIN_LSB                      = 29,
            SetPIN_MSB                      = 30,
            AktualnaGodzina                 = 31,
            AktualnaMinuta                  = 32,
            AktualnyDzien                   = 33,
            AktualnyMiesiac                 = 34,
            AktualnyRok                     = 35,
            NumerObiektu_LSB                = 36,
            NumerObiektu_MSB                = 37,
            NumerWjazdu                     = 38,
            ReakcjaNaSlabaBaterie           = 39,
            KonfiguracjaPrzekaznika_LSB     = 40,
            KonfiguracjaPrzekaznika_MSB     = 41,
            SposobPodtrzymaniaOtwarcia      = 42,
            KalendarzDniWolne_nPracuje      = 43,

            KalendarzDniPracujace_Zdarzenie1_Bajt0  = 44,
            KalendarzDniPracujace_Zdarzenie1_Bajt1  = 45,
            KalendarzDniPracujace_Zdarzenie1_Bajt2  = 46,
            KalendarzDniPracujace_Zdarzenie2_Bajt0  = 47,
            KalendarzDniPracujace_Zdarzenie2_Bajt1  = 48,
            KalendarzDniPracujace_Zdarzenie2_Bajt2  = 49,
            KalendarzDniPracujace_Zdarzenie3_Bajt0  = 50,
            KalendarzDniPracujace_Zdarzenie3_Bajt1  = 51,
            KalendarzDniPracujace_Zdarzenie3_Bajt2  = 52,
            KalendarzDniPracujace_Zdarzenie4_Bajt0  = 53,
            KalendarzDniPracujace_Zdarzenie4_Bajt1  = 54,
            KalendarzDniPracujace_Zdarzenie4_Bajt2  = 55,
            KalendarzDniWolne_Zdarzenie1_Bajt0      = 56,
            KalendarzDniWolne_Zdarzenie1_Bajt1      = 57,
            KalendarzDniWolne_Zdarzenie1_Bajt2      = 58,
            KalendarzDniWolne_Zdarzenie2_Bajt0      = 59,
            KalendarzDniWolne_Zdarzenie2_Bajt1      = 60,
            KalendarzDniWolne_Zdarzenie2_Bajt2      = 61,
            KalendarzDniWolne_Zdarzenie3_Bajt0      = 62,
            KalendarzDniWolne_Zdarzenie3_Bajt1      = 63,
            KalendarzDniWolne_Zdarzenie3_Bajt2      = 64,
            KalendarzDniWolne_Zdarzenie4_Bajt0      = 65,
            KalendarzDniWolne_Zdarzenie4_Bajt1      = 66,
            KalendarzDniWolne_Zdarzenie4_Bajt2      = 67,

            ManufacturerNIP_0   = 68,
            ManufacturerNIP_1   = 69,
            ManufacturerNIP_2   = 70,
            ManufacturerNIP_3   = 71,
            ManufacturerNIP_4   = 72,

            ManufacturerKey_0   = 73,
            ManufacturerKey_1   = 74,
            ManufacturerKey_2   = 75,
            ManufacturerKey_3   = 76,
            ManufacturerKey_4   = 77,
            ManufacturerKey_5   = 78,
            ManufacturerKey_6   = 79,
            ManufacturerKey_7   = 80,
        };

        /// <summary>
        /// Builds a receiver found on the device. The given ID and name arrays are stored as they
        /// are, not copied.
        /// </summary>
        public Odbiornik(byte[] Id, byte[] nazwa)
        {
            Virtual = false;
            ID_Byte = Id;
            Nazwa_Byte = nazwa;
            NazwaNew = string.Empty;
        }
        /// <summary>
        /// Builds an empty virtual configuration with a four-zero ID. The 20-byte name buffer is
        /// replaced right away by the Nazwa setter with the UTF-8 bytes of the default text,
        /// unpadded. Newtonsoft uses this public parameterless constructor when deserializing, and
        /// the serialized properties then overwrite these defaults.
        /// </summary>
        public Odbiornik()
        {
            Virtual = true;
            ID_Byte = new byte[4];
            Nazwa_Byte = new byte[NazwaMaxLength];
            Nazwa = "Nowa konfiguracja";
            NazwaNew = string.Empty;
        }
        /// <summary>
        /// Like the parameterless constructor, but the given name is stored without trimming to
        /// NazwaMaxLength.
        /// </summary>
        public Odbiornik(string nazwa)
        {
            Virtual = true;
            ID_Byte = new byte[4];
            Nazwa_Byte = new byte[NazwaMaxLength];
            Nazwa = nazwa;
            NazwaNew = string.Empty;
        }




        /// <summary>
        /// Reads three registers starting at NumerObiektu_LSB. Bytes 0–1 are the object number, low
        /// byte first, and byte 2 is the entrance number. For example, {0x34, 0x12, 0x05} gives
        /// object 0x1234 = 4660 and entrance 5. On failure Wjazd is left unchanged.
        /// </summary>
        public RezultatFunkcji OdczytajNumerObiektuIWjazdu(HumanInterfaceDevice myDevice)
        {
            RezultatFunkcji result;
            byte[] odczytanaWartosc;

            result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Odczytaj(myDevice, Klasa, ID_Byte, (ushort)Odbiornik.RejestryOdbiornika.NumerObiektu_LSB, 3, out odczytanaWartosc);
            if (result == RezultatFunkcji.Powodzenie)
            {
                Wjazd.Wjazd = new Wjazd() { Numer = odczytanaWartosc[2] };
                Wjazd.Obiekt = new Obiekt() { Numer = (ushort)(odczytanaWartosc[0] + (odczytanaWartosc[1] << 8)) };
            }

            return result;
        }

        /// <summary>
        /// On success Nazwa_Byte becomes the raw 20 register bytes, so a name saved by ZapiszNazwe
        /// comes back with its trailing spaces. On failure the local name is overwritten with an
        /// error text, and the read result is still returned.
        /// </summary>
        public RezultatFunkcji OdczytajNazwe(HumanInterfaceDevice myDevice)
        {
            RezultatFunkcji result;
            byte[] odczytanaWartosc;

            result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Odczytaj(myDevice, Klasa, ID_Byte, (ushort)Odbiornik.RejestryOdbiornika.NazwaASCII_0, NazwaMaxLength, out odczytanaWartosc);
            if (result == RezultatFunkcji.Powodzenie)
                Nazwa_Byte = odczytanaWartosc;
            else
                Nazwa = "Błąd odczytu nazwy";

            return result;
        }

        /// <summary>
        /// Nazwa is updated from NazwaNew before the write, so the local name changes even when the
        /// device write then fails. The 20-byte buffer is filled with the name and then padded with
        /// 0x20. For example, "Brama" is 5 bytes followed by 15 spaces. Any exception, including a
        /// name longer than 20 bytes, returns Niepowodzenie.
        /// </summary>
        public RezultatFunkcji ZapiszNazwe(HumanInterfaceDevice myDevice)
        {
            try
            {
                Nazwa = NazwaNew;
                byte[] result = new byte[NazwaMaxLength];
                Nazwa_Byte.CopyTo(result, 0);
                for (int i = Nazwa_Byte.Count(); i < NazwaMaxLength; i++)
                    result[i] = 0x20; //spacja
                return ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, (ushort)Odbiornik.RejestryOdbiornika.NazwaASCII_0, result);
            }
            catch
            {
                return RezultatFunkcji.Niepowodzenie;
            }
        }



        /// <summary>
        /// Fetches one 60-byte remote record in two halves. Writing 0x00 to address 0xFFFF returns
        /// the first part and writing 0x01 the second, each after a 14-byte header. If either write
        /// fails, the result is BrakOdpowiedziPuszki. Each reply must hold at least 14 + 35 bytes
        /// and 14 + 25 bytes respectively, or Array.Copy throws.
        /// </summary>
        public RezultatFunkcji WczytajKolejnegoPilota(HumanInterfaceDevice myDevice, out OdczytanyPilotOdbiornika OdczytanyPilotOdbiornika)
        {
            byte[] odpowiedzZeStrony = new byte[2 * 30];
            OdczytanyPilotOdbiornika = new OdczytanyPilotOdbiornika();

            //ustawiam dostęp do pierwszej strony
            byte[] pierwszaCzesc;
            if (RezultatFunkcji.Powodzenie == ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, 0xFFFF, new byte[] { 0x00 }, out pierwszaCzesc))
            {
                byte[] drugaCzesc;
                if (RezultatFunkcji.Powodzenie == ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, 0xFFFF, new byte[] { 0x01 }, out drugaCzesc))
                {
                    //jeśli udało się ustawić odpowiednio dostęp do pamięci

                    //pierwszą część strony
                    pierwszaCzesc = pierwszaCzesc.Skip(14).ToArray();
                    // Record bytes 0–34 come from the first reply and bytes 35–59 from the second.
                    Array.Copy(pierwszaCzesc, 0, odpowiedzZeStrony, 0, 35);
                    //drugą część strony
                    drugaCzesc = drugaCzesc.Skip(14).ToArray();
                    Array.Copy(drugaCzesc, 0, odpowiedzZeStrony, 35, 25);

                    // Record layout: serial 0–3, signature 4–19, description 20–51, expiry 54–55,
                    // block flag 56, sector 57–58 (low byte first), position 59. Bytes 52–53 are
                    // not decoded.
                    byte[] SerialBytes = odpowiedzZeStrony.Skip(0).Take(4).ToArray();
                    byte[] PodpisBytes = odpowiedzZeStrony.Skip(4).Take(16).ToArray();
                    byte[] NazwaZPilota = odpowiedzZeStrony.Skip(20).Take(32).ToArray();
                    byte[] DataWaznosciBytes = odpowiedzZeStrony.Skip(54).Take(2).ToArray();
                    byte[] BlokadaPilota = odpowiedzZeStrony.Skip(56).Take(1).ToArray();
                    byte[] SektorPilota = odpowiedzZeStrony.Skip(57).Take(2).ToArray();
                    byte[] PozycjaPilota = odpowiedzZeStrony.Skip(59).Take(1).ToArray();

                    Podpis podpis = new Podpis();
                    podpis.Bytes = PodpisBytes;
                    string sPodpis = podpis.DisplayValue;
                    // The description is read as UTF-8 and its trailing zero padding is cut off,
                    // which is the form AktualizujOpisPilota writes.
                    string sOpis = Encoding.UTF8.GetString(NazwaZPilota).TrimEnd('\0');

                    DateTime? dataWaznosci;
                    // An expiry of 0x0000 or 0xFFFF means none, and it is shown as "Brak".
                    if (((DataWaznosciBytes[0] == 0) && (DataWaznosciBytes[1] == 0)) || ((DataWaznosciBytes[0] == 0xFF) && (DataWaznosciBytes[1] == 0xFF)))
                    {
                        dataWaznosci = null;
                    }
                    else
                    {
                        // The low nibble of byte 0 is a year offset from 2018, its high nibble is
                        // the month, and the low five bits of byte 1 are the day. For example,
                        // 0x35, 0x0F gives offset 5, month 3, day 15. A month or day outside the
                        // DateTime range makes the constructor throw, and that exception leaves
                        // this method.
                        int rok = 2018 + (DataWaznosciBytes[0] & 0x0F);
                        int miesiac = (DataWaznosciBytes[0] & 0xF0) >> 4;
                        int dzien = DataWaznosciBytes[1] & 0x1F;
                        dataWaznosci = new DateTime(rok, miesiac, dzien);
                    }

                    // IsBlocked is true when flag byte 0 is zero, which is the value
                    // AktualizujBlokadePilota writes for a blocked remote.
                    OdczytanyPilotOdbiornika = new OdczytanyPilotOdbiornika()
                    {
                        Sector = (ushort)(SektorPilota[0] + 256 * SektorPilota[1]),
                        Position = PozycjaPilota[0],
                        SerialByte = SerialBytes,
                        Podpis = sPodpis,
                        Opis = sOpis,
                        DataWaznosci = dataWaznosci.HasValue ? dataWaznosci.Value.ToShortDateString() : "Brak",
                        IsBlocked = BlokadaPilota[0] == 0
                    };

                    // A serial of all 0xFF or all 0x00 is an empty slot. The remote object is
                    // still filled in, but the caller gets Niepowodzenie, which ends the listing.
                    if ((SerialBytes[0] == 0xFF) && (SerialBytes[1] == 0xFF) && (SerialBytes[2] == 0xFF) && (SerialBytes[3] == 0xFF))
                        return RezultatFunkcji.Niepowodzenie;
                    if ((SerialBytes[0] == 0) && (SerialBytes[1] == 0) && (SerialBytes[2] == 0) && (SerialBytes[3] == 0))
                        return RezultatFunkcji.Niepowodzenie;

                    return RezultatFunkcji.Powodzenie;
                }
            }
            return RezultatFunkcji.BrakOdpowiedziPuszki;
        }

        public RezultatFunkcji UsunPilota(HumanInterfaceDevice myDevice, OdczytanyPilotOdbiornika pilotOdbiornika)
        {
            // Command 0x20 followed by the four serial bytes, sent with a single try. The remote
            // is removed from ListaPilotow only when the device reports success.
            RezultatFunkcji result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz_JednaProba(myDevice, Klasa, ID_Byte, 0xFFFF, new byte[] { 0x20, pilotOdbiornika.SerialByte[0], pilotOdbiornika.SerialByte[1], pilotOdbiornika.SerialByte[2], pilotOdbiornika.SerialByte[3] }, out byte[] replyFromDevice);
            if (RezultatFunkcji.Powodzenie == result)
                ListaPilotow.Remove(pilotOdbiornika);
            return result;
        }

        public RezultatFunkcji AktualizujOpisPilota(HumanInterfaceDevice myDevice, OdczytanyPilotOdbiornika pilotOdbiornika, string opis)
        {
            // Header: command 0x12, sector low byte then high byte, position, then a zero byte.
            // AktualizujGrupePilota and AktualizujBlokadePilota use the same header.
            byte[] daneDoWyslania = new byte[] { 0x12, (byte)pilotOdbiornika.Sector, (byte)(pilotOdbiornika.Sector >> 8), pilotOdbiornika.Position, 0x00 };

            byte[] opisBytes = Encoding.UTF8.GetBytes(opis);

            // The 32-byte description field follows the 5-byte header, making 37 bytes in all.
            // UTF-8 bytes beyond 32 are dropped, which can split a multi-byte character, and
            // shorter text is left zero-padded. For example, "Kowalski" is 8 bytes followed by 24
            // zeros.
            byte[] output = new byte[daneDoWyslania.Length + 32];
            Array.Copy(daneDoWyslania, output, daneDoWyslania.Length);
            for (int i = 0; i < 32; i++)
                if (opisBytes.Length > i)
                    output[daneDoWyslania.Length + i] = opisBytes[i];

            RezultatFunkcji result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz_JednaProba(myDevice, Klasa, ID_Byte, 0xFFFF, output, out byte[] replyFromDevice);
            return result;
        }

        public RezultatFunkcji AktualizujGrupePilota(HumanInterfaceDevice myDevice, OdczytanyPilotOdbiornika pilotOdbiornika, int grupa)
        {
            // Command 0x13 with the group in one byte. The cast keeps only the low 8 bits, so 300
            // is sent as 44.
            RezultatFunkcji result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz_JednaProba(myDevice, Klasa, ID_Byte, 0xFFFF, new byte[] { 0x13, (byte)pilotOdbiornika.Sector, (byte)(pilotOdbiornika.Sector >> 8), pilotOdbiornika.Position, 0x00, (byte)grupa }, out byte[] replyFromDevice);
            return result;
        }

        public RezultatFunkcji AktualizujBlokadePilota(HumanInterfaceDevice myDevice, OdczytanyPilotOdbiornika pilotOdbiornika, bool zablokowany)
        {
            // Command 0x14. It sends 0x00 for blocked and 0xFF for unblocked, matching how
            // WczytajKolejnegoPilota decodes IsBlocked.
            RezultatFunkcji result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz_JednaProba(myDevice, Klasa, ID_Byte, 0xFFFF, new byte[] { 0x14, (byte)pilotOdbiornika.Sector, (byte)(pilotOdbiornika.Sector >> 8), pilotOdbiornika.Position, 0x00, (byte)(zablokowany ? 0x00 : 0xFF) }, out byte[] replyFromDevice);
            return result;
        }



        /// <summary>
        /// Reads the whole receiver memory: 8 EEPROM blocks of 32 bytes (256 bytes), then the flash
        /// in 32-byte blocks. Each block gets up to 10 tries, and the first block that fails all 10
        /// stops the backup with Niepowodzenie.
        /// </summary>
        public RezultatFunkcji WczytajKopieOdbiornika(HumanInterfaceDevice myDevice, out byte[] flash, out byte[] eeprom, EventHandler updateProgressBarEventHandler, EventHandler closeProgressBarEventHandler)
        {
            // By default the flash holds 65536 blocks of 32 bytes, a buffer of 2,097,152 bytes.
            // The version check below can shrink it to 8192 blocks, or 262,144 bytes.
            int ileOperacjiNaFlash = 65536;

            int ileStron = 8;

            flash = new byte[32 * ileOperacjiNaFlash];
            eeprom = new byte[256];


            RezultatFunkcji result = RezultatFunkcji.Powodzenie;
            bool okOdczyt;
            byte[] temp;

            try
            {
                //sprawdźmy najpierw wersję odbiornika
                {
                    okOdczyt = false;
                    // The result is not checked, so temp must hold at least two bytes here.
                    // Otherwise the catch returns Niepowodzenie.
                    SprawdzWersjeOdbiornika(myDevice, out temp);

                    // A receiver whose version byte 1 is 3 or more gets the smaller flash. The
                    // buffer is reallocated, and the out parameter returns that smaller array.
                    if (temp[1] >= 3)
                    {
                        ileOperacjiNaFlash = 8192;
                        flash = new byte[32 * ileOperacjiNaFlash];
                    }
                }




                // EEPROM pass: command 0x50 followed by a three-byte address, low byte first. The
                // 32 data bytes are taken from the reply after its 14-byte header. The reply must
                // hold at least 46 bytes, or Array.Copy throws and the catch returns
                // Niepowodzenie.
                for (int i = 0; i < ileStron; i++)
                {
                    int adres = i * 32; //na początek sprawdzimy pierwszych 8 stron, znajdują się tam adresy pilotów, nazwa i inne ogarniczenia
                    okOdczyt = false;
                    for (int proba = 0; proba < 10; proba++)
                    {
                        //wczytaj 32 bajtową porcję z pamięć eeprom
                        if (RezultatFunkcji.Powodzenie == ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, 0xFFFF, new byte[] { 0x50, (byte)adres, (byte)(adres >> 8), (byte)(adres >> 16) }, out temp))
                        {
                            temp = temp.Skip(14).ToArray();
                            Array.Copy(temp, 0, eeprom, adres, 32);
                            okOdczyt = true;
                            break;
                        }
                    }
                    if (okOdczyt == false)
                    {
                        result = RezultatFunkcji.Niepowodzenie;
                        return result;
                    }

                    // Dispatcher.Invoke runs the handler on the UI thread and waits for it, so
                    // every block costs one UI round-trip. The fraction passed is i divided by
                    // ileOperacjiNaFlash.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        updateProgressBarEventHandler.Invoke((double)i / ileOperacjiNaFlash, null);
                    });
                }



                // Flash pass, with command 0x40. Addresses reach 65535 × 32 = 0x1FFFE0, which
                // still fits the three address bytes.
                for (int i = 0; i < ileOperacjiNaFlash; i++)
                {
                    int adres = i * 32;
                    okOdczyt = false;
                    for (int proba = 0; proba < 10; proba++)
                    {
                        //wczytaj 32 bajtową porcję z pamięć flash
                        if (RezultatFunkcji.Powodzenie == ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, 0xFFFF, new byte[] { 0x40, (byte)adres, (byte)(adres >> 8), (byte)(adres >> 16) }, out temp))
                        {
                            temp = temp.Skip(14).ToArray();
                            Array.Copy(temp, 0, flash, adres, 32);
                            okOdczyt = true;
                            break;
                        }
                    }
                    if (okOdczyt == false)
                    {
                        result = RezultatFunkcji.Niepowodzenie;
                        return result;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        updateProgressBarEventHandler.Invoke((double)i / ileOperacjiNaFlash, null);
                    });
                }

                result = RezultatFunkcji.Powodzenie;
                return result;
            }
            catch
            {
                return RezultatFunkcji.Niepowodzenie;
            }
            finally
            {
                // The progress bar is closed on every exit: success, early failure return, and a
                // caught exception.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    closeProgressBarEventHandler.Invoke(null, null);
                });
            }
        }

        /// <summary>
        /// Restores a backup taken by WczytajKopieOdbiornika. It first sends command 0x80 under a
        /// 5000 ms box timeout with up to 3 tries, then writes all EEPROM blocks and then all flash
        /// blocks, with up to 5 tries each. It returns nothing. The outcome goes to
        /// finishedEventHandler as a boxed bool in the sender argument, and it is true only if
        /// every block was written. Exceptions are swallowed and reported as false.
        /// </summary>
        public void ZapiszKopieOdbiornika(HumanInterfaceDevice myDevice, byte[] flash, byte[] eeprom, EventHandler updateProgressBarEventHandler, EventHandler closeProgressBarEventHandler, EventHandler finishedEventHandler)
        {
            RezultatFunkcji result = RezultatFunkcji.Powodzenie;
            bool zapisZakonczonyPomyslnie = false;
            try
            {
                // Block counts are lengths divided by 32, so any trailing bytes beyond a multiple
                // of 32 are not written. A null array throws here and is reported as false.
                int ileOperacjiNaEeprom = eeprom.Length / 32;
                int ileOperacjiNaFlash = flash.Length / 32;

                bool okZapis = false;

                byte[] replyFromDevice;
                ObslugaPuszki.UstawieniaPuszki.ZmienTimeOut(myDevice, 5000);

                //usuwam wszystkie wpisy pilotów
                for (int i = 0; i < 3; i++)
                {
                    if (RezultatFunkcji.Powodzenie == ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, 0xFFFF, new byte[] { 0x80 }, out replyFromDevice))
                    {
                        okZapis = true;
                        break;
                    }
                }
                if (okZapis == false)
                {
                    result = RezultatFunkcji.BrakOdpowiedziPuszki;
                    return;
                }

                // Once the slow command is done, the shorter WritingTimeOut_ms timeout is used for
                // the many block writes.
                ObslugaPuszki.UstawieniaPuszki.ZmienTimeOut(myDevice, Odbiornik.WritingTimeOut_ms); //ustawiam na szybko

                for (int i = 0; i < ileOperacjiNaEeprom; i++)
                {
                    int adres = i * 32;

                    // Packet of 37 bytes: command, three address bytes low byte first, byte 4 left
                    // at zero, then 32 data bytes from index 5. For example, block 9 has address
                    // 288 = 0x000120 and sends 0x20, 0x01, 0x00.
                    byte[] daneDoWyslania = new byte[1 + 4 + 32];
                    daneDoWyslania[0] = 0x70; //zapis porcji 32 bajtów od określonego miejsca na eepromie
                    daneDoWyslania[1] = (byte)(adres);
                    daneDoWyslania[2] = (byte)(adres >> 8);
                    daneDoWyslania[3] = (byte)(adres >> 16);

                    for (int j = 0; j < 32; j++)
                        daneDoWyslania[5 + j] = eeprom[adres + j];

                    okZapis = false;
                    for (int proba = 0; proba < 5; proba++)
                    {
                        if (RezultatFunkcji.Powodzenie == ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, 0xFFFF, daneDoWyslania, out replyFromDevice))
                        {
                            okZapis = true;
                            break;
                        }
                    }
                    if (okZapis == false)
                    {
                        result = RezultatFunkcji.Niepowodzenie;
                        return;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Progress runs over EEPROM and flash blocks together. With 8 EEPROM and
                        // 8192 flash blocks, EEPROM block 7 reports 7/8200.
                        updateProgressBarEventHandler.Invoke((double)i / (ileOperacjiNaFlash + ileOperacjiNaEeprom), null);
                    });
                }


                for (int i = 0; i < ileOperacjiNaFlash; i++)
                {
                    int adres = i * 32;

                    byte[] daneDoWyslania = new byte[1 + 4 + 32];
                    daneDoWyslania[0] = 0x60; //zapis porcji 32 bajtów od określonego miejsca na flash
                    daneDoWyslania[1] = (byte)(adres);
                    daneDoWyslania[2] = (byte)(adres >> 8);
                    daneDoWyslania[3] = (byte)(adres >> 16);

                    for (int j = 0; j < 32; j++)
                        daneDoWyslania[5 + j] = flash[adres + j];

                    okZapis = false;
                    for (int proba = 0; proba < 5; proba++)
                    {
                        if (RezultatFunkcji.Powodzenie == ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, 0xFFFF, daneDoWyslania, out replyFromDevice))
                        {
                            okZapis = true;
                            break;
                        }
                    }
                    if (okZapis == false)
                    {
                        result = RezultatFunkcji.Niepowodzenie;
                        return;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Flash progress is offset by the EEPROM block count, so the bar continues
                        // from where the EEPROM pass stopped.
                        updateProgressBarEventHandler.Invoke((double)(ileOperacjiNaEeprom + i) / (ileOperacjiNaFlash + ileOperacjiNaEeprom), null);
                    });
                }

                zapisZakonczonyPomyslnie = true;
            }
            catch (Exception)
            {

            }
            finally
            {
                // The progress bar is closed before the finish callback runs, and both run on the
                // UI thread, including after an early return.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    closeProgressBarEventHandler.Invoke(null, null);
                });
                Application.Current.Dispatcher.Invoke(() =>
                {
                    finishedEventHandler.Invoke(zapisZakonczonyPomyslnie, null);
                });
            }
        }







        /// <summary>
        /// Builds a 10-byte frame: 0x01, the four ID bytes, the two Klasa bytes and three zeros.
        /// GenerujRamkeHCS_8B_danych turns it into the frame that is sent. The frame is sent three
        /// times in a row, and the first send that does not return Powodzenie ends the loop with
        /// its result.
        /// </summary>
        private static RezultatFunkcji WybudzID(HumanInterfaceDevice myDevice, byte[] id)
        {
            RezultatFunkcji resultWybudz = RezultatFunkcji.Powodzenie;
            byte[] ramka = new byte[] { 0x01,
                    id[0],
                    id[1],
                    id[2],
                    id[3],
                    Klasa[0],
                    Klasa[1],0x00,0x00,0x00 };

            //ustwaiam odpowiednie CRC
            byte[] ramkaHCS = ObslugaPuszki.UstawieniaHCS.GenerujRamkeHCS_8B_danych(ramka);

            for (int pr = 0; pr < 3; pr++)
            {
                resultWybudz = ObslugaPuszki.FunkcjePuszki.WyslijPakietNACK(myDevice, ramkaHCS);
                if (resultWybudz != RezultatFunkcji.Powodzenie)
                {
                    return resultWybudz;
                }
            }

            return resultWybudz;
        }

        public static RezultatFunkcji WybudzWszystkieUrzadzenia(HumanInterfaceDevice myDevice)
        {
            // Uses the all-0xFF ID in place of a receiver's ID, so no receiver instance is needed.
            return WybudzID(myDevice, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
        }

        public RezultatFunkcji Wybudz(HumanInterfaceDevice myDevice)
        {
            return WybudzID(myDevice, ID_Byte);
        }

        public RezultatFunkcji OdezwijSie(HumanInterfaceDevice myDevice)
        {
            // Passes Klasa and this receiver's ID to the device-level OdezwijSie and returns its
            // result unchanged.
            return ObslugaUrzadzenia.FunkcjeUrzadzenia.OdezwijSie(myDevice, Klasa, ID_Byte);
        }

        public RezultatFunkcji SprawdzNIP(HumanInterfaceDevice myDevice, string NIP)
        {
            RezultatFunkcji result;
            byte[] odczytanaWartosc;
            // Reads the five NIP registers 68–72. A read failure is returned as it is.
            result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Odczytaj(myDevice, Klasa, ID_Byte, (ushort)Odbiornik.RejestryOdbiornika.ManufacturerNIP_0, 0x05, out odczytanaWartosc);
            if (result == RezultatFunkcji.Powodzenie)
            {
                byte[] NIPpusty = new byte[5];
                byte[] NIPznak = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                byte[] NIPbytes = ManufacturerKeyGenerator.ConvertNIPStringToBytes(NIP);

                // Powodzenie when the stored NIP equals the given one after
                // ManufacturerKeyGenerator conversion, or when it is all zeros or all 0xFF. Any
                // other stored value gives Niepowodzenie.
                if ((odczytanaWartosc.SequenceEqual(NIPbytes)) || (odczytanaWartosc.SequenceEqual(NIPpusty)) || (odczytanaWartosc.SequenceEqual(NIPznak)))
                    return RezultatFunkcji.Powodzenie;

                return RezultatFunkcji.Niepowodzenie;
            }
            return result;
        }

        public RezultatFunkcji SprawdzWersjeOdbiornika(HumanInterfaceDevice myDevice, out byte[] ver)
        {
            RezultatFunkcji result;
            // Returns Wersja's result unchanged in every case. ver holds whatever Wersja put
            // there, and WczytajKopieOdbiornika reads its byte 1.
            result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Wersja(myDevice, Klasa, ID_Byte, out ver);
            if (result == RezultatFunkcji.Powodzenie)
            {
                return RezultatFunkcji.Powodzenie;
            }
            return result;
        }

        private RezultatFunkcji _SprawdzPin(HumanInterfaceDevice myDevice)
        {
            RezultatFunkcji result = RezultatFunkcji.Powodzenie;

            // Packs the four PIN digits two per byte, low nibble first. PIN {1, 2, 3, 4} becomes
            // 0x21, 0x43, which is written to CheckPIN_LSB and CheckPIN_MSB.
            byte[] CheckPin = new byte[2] { (byte)((PIN[0] & 0x0F) + ((PIN[1] << 4) & 0xF0)),
                                            (byte)((PIN[2] & 0x0F) + ((PIN[3] << 4) & 0xF0)) };

            if ((result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.CheckPIN_LSB, CheckPin)) == RezultatFunkcji.Powodzenie)
            {
                byte[] response0x0000;
                // Register 0 is read back after the PIN is written. A zero there gives
                // Niepowodzenie and any other value gives Powodzenie. Write or read failures pass
                // through unchanged.
                if ((result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Odczytaj(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.DostepZablokowanyPinem, 1, out response0x0000)) == RezultatFunkcji.Powodzenie)
                {
                    if (response0x0000[0] == 0x00)
                        return RezultatFunkcji.Niepowodzenie;
                    else
                        return RezultatFunkcji.Powodzenie;
                }
                else
                    return result;
            }
            else
                return result;
        }

        public bool SprawdzPin(HumanInterfaceDevice myDevice)
        {
            return (_SprawdzPin(myDevice) == RezultatFunkcji.Powodzenie);
        }

        public RezultatFunkcji UstawPin(HumanInterfaceDevice myDevice)
        {
            // The current PIN must pass _SprawdzPin before a new one is sent, so PIN must match
            // the device.
            if (SprawdzPin(myDevice) == false)
                return RezultatFunkcji.Niepowodzenie;

            RezultatFunkcji result;

            // PINnew is packed the same way as in _SprawdzPin and written to SetPIN_LSB and
            // SetPIN_MSB.
            byte[] CheckPin = new byte[2] { (byte)((PINnew[0] & 0x0F) + ((PINnew[1] << 4) & 0xF0)),
                                            (byte)((PINnew[2] & 0x0F) + ((PINnew[3] << 4) & 0xF0)) };

            if ((result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.SetPIN_LSB, CheckPin)) == RezultatFunkcji.Powodzenie)
            {
                // PINnew is copied element by element, so PIN and PINnew remain separate arrays.
                // This copy happens only after the device accepts the write.
                for (int i = 0; i < 4; i++)
                    PIN[i] = PINnew[i];
                return result;
            }
            else
                return result;
        }

        public RezultatFunkcji WlaczSzyfrowanie(HumanInterfaceDevice myDevice, byte[] seed)
        {
            RezultatFunkcji result;

            // The seed is written to the receiver's SzyfrowanieSeed registers first, starting at
            // register 23. The box is switched to encrypted transmission only if that write
            // succeeds, so a failed write leaves the box unencrypted.
            if ((result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.SzyfrowanieSeed_0, seed)) != RezultatFunkcji.Powodzenie)
                return result;
            else
                return ObslugaPuszki.UstawieniaPuszki.WlaczSzyfrowanieTransmisji(myDevice, seed);
        }

        public RezultatFunkcji WylaczSzyfrowanie(HumanInterfaceDevice myDevice)
        {
            // Only the box side is switched off. No receiver register is written.
            return ObslugaPuszki.UstawieniaPuszki.WylaczSzyfrowanieTransmisji(myDevice);
        }

        public RezultatFunkcji PrzeslijKonfiguracjeKalendarza(HumanInterfaceDevice myDevice)
        {
            // Sends Kalendarz.Export() starting at register 43, KalendarzDniWolne_nPracuje.
            return ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.KalendarzDniWolne_nPracuje, Kalendarz.Export());
        }

        public RezultatFunkcji WczytajKonfiguracjeKalendarza(HumanInterfaceDevice myDevice)
        {
            RezultatFunkcji result;
            byte[] odczytanaWartosc;

            // Reads Kalendarz.Size() registers from 43. Kalendarz is updated only when the read
            // succeeds.
            result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Odczytaj(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.KalendarzDniWolne_nPracuje, Kalendarz.Size(), out odczytanaWartosc);
            if (result == RezultatFunkcji.Powodzenie)
                Kalendarz.Import(odczytanaWartosc);

            return result;
        }




        public RezultatFunkcji Przeslij(HumanInterfaceDevice myDevice)
        {
            // The 3000 ms box timeout set here stays in effect after this method returns.
            ObslugaPuszki.UstawieniaPuszki.ZmienTimeOut(myDevice, 3000);


            int blokDanych1Len = Odbiornik.NazwaMaxLength;


            RezultatFunkcji result;

            byte[] dane = Export();
            if (dane == null)
                return RezultatFunkcji.Niepowodzenie;

            // Export returns registers 31–80, which is 50 bytes. The first 20 go to registers
            // 31–50 and the remaining 30 to registers 51 onward. The second write happens only if
            // the first succeeds.
            if ((result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.AktualnaGodzina, dane.Take(blokDanych1Len).ToArray())) == RezultatFunkcji.Powodzenie)
                return ObslugaUrzadzenia.FunkcjeUrzadzenia.Zapisz(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.AktualnaGodzina + blokDanych1Len, dane.Skip(blokDanych1Len).ToArray());
            return result;
        }

        /// <summary>
        /// Reads 20 registers starting at register 27 (27–46), then 25 more starting at 47 (47–71),
        /// 45 in all. The name is then read through OdczytajNazwe. Import runs only if all three
        /// reads succeed, and the first failing result is returned.
        /// </summary>
        public RezultatFunkcji Wczytaj(HumanInterfaceDevice myDevice)
        {
            int blokDanych1Len = Odbiornik.NazwaMaxLength;
            int blokDanych2Len = 45 - blokDanych1Len;
            RezultatFunkcji result;
            byte[] blokDanych1;
            if ((result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Odczytaj(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.LiczbaZarejestrowanychPilotow_LSB, blokDanych1Len, out blokDanych1)) == RezultatFunkcji.Powodzenie)
            {
                byte[] blokDanych2;
                if ((result = ObslugaUrzadzenia.FunkcjeUrzadzenia.Odczytaj(myDevice, Klasa, ID_Byte, (ushort)RejestryOdbiornika.LiczbaZarejestrowanychPilotow_LSB + blokDanych1Len, blokDanych2Len, out blokDanych2)) == RezultatFunkcji.Powodzenie)
                {
                    if ((result = OdczytajNazwe(myDevice)) == RezultatFunkcji.Powodzenie)
                    {
                        // This image is indexed by register number. Registers below 27 stay zero,
                        // and the name is not copied into it but was already stored by
                        // OdczytajNazwe.
                        byte[] dane = new byte[80];
                        Array.Copy(blokDanych1, 0, dane, (int)RejestryOdbiornika.LiczbaZarejestrowanychPilotow_LSB, blokDanych1.Length);
                        Array.Copy(blokDanych2, 0, dane, (int)RejestryOdbiornika.LiczbaZarejestrowanychPilotow_LSB + blokDanych1Len, blokDanych2.Length);
                        Import(dane);
                    }
                }
            }
            return result;
        }

        private void Import(byte[] data)
        {
            // An object number of 0xFFFF means none is assigned, and both Obiekt and Wjazd are set
            // to null.
            if ((data[(int)RejestryOdbiornika.NumerObiektu_LSB] == 0xFF) && (data[(int)RejestryOdbiornika.NumerObiektu_MSB] == 0xFF))
            {
                Wjazd.Obiekt = null;
                Wjazd.Wjazd = null;
            }
            else
            {
                Wjazd.Obiekt = new Obiekt();
                Wjazd.Wjazd = new Wjazd();
                Wjazd.Obiekt.Numer = (ushort)(data[(int)RejestryOdbiornika.NumerObiektu_LSB] + (data[(int)RejestryOdbiornika.NumerObiektu_MSB] << 8));
                Wjazd.Wjazd.Numer = data[(int)RejestryOdbiornika.NumerWjazdu];
            }

            // Register 39 holds three fields: bits 0–1 are the battery setting, bit 7 is delayed
            // reaction, and bits 2–6 are the delay. For example, 0xA9 gives 1, true and (0xA9 &
            // 0x7C) >> 2 = 10. The delay goes through its setter, so 0 becomes "3" and 31 becomes
            // "30".
            AwariaBaterii = data[(int)RejestryOdbiornika.ReakcjaNaSlabaBaterie] & 0b11;
            OpoznionaReakcjaNaPiloty = (data[(int)RejestryOdbiornika.ReakcjaNaSlabaBaterie] & 0b10000000) == 0b10000000;
            OpoznionaReakcjaNaPiloty_Czas = ((data[(int)RejestryOdbiornika.ReakcjaNaSlabaBaterie] & 0b01111100) >> 2).ToString();

            // KonfiguracjaPrzekaznika is updated in place, and its reference does not change.
            // PropertyChanged is raised by hand because SetProperty never runs.
            KonfiguracjaPrzekaznika.Import(data.Skip((int)RejestryOdbiornika.KonfiguracjaPrzekaznika_LSB).ToArray());
            RaisePropertyChanged("KonfiguracjaPrzekaznika");

            Kalendarz.Import(data.Skip((int)RejestryOdbiornika.KalendarzDniWolne_nPracuje).ToArray());
            // Register 42: bit 7 chooses StalyStan. Bits 0–5 are the pulse period, whose setter
            // turns 0 into "1".
            if ((data[(int)RejestryOdbiornika.SposobPodtrzymaniaOtwarcia] & 0b10000000) != 0)
                RodzajPrzytrzymywaniaSygnalu = Kalendarz_RodzajPrzytrzymywaniaSygnalu.StalyStan;
            else
                RodzajPrzytrzymywaniaSygnalu = Kalendarz_RodzajPrzytrzymywaniaSygnalu.Impulsowy;
            OkresImpulsow = (data[(int)RejestryOdbiornika.SposobPodtrzymaniaOtwarcia] & 0b00111111).ToString();

            // Combines register 27 as the low byte and register 28 as the high byte. For example,
            // 0x2C and 0x01 give 300.
            LiczbaZarejestrowanychPilotow = data[(int)Odbiornik.RejestryOdbiornika.LiczbaZarejestrowanychPilotow_LSB] + (data[(int)Odbiornik.RejestryOdbiornika.LiczbaZarejestrowanychPilotow_MSB] << 8);
        }

        /// <summary>
        /// Builds an 81-byte image indexed by register number, then returns it from register 31
        /// onward. Any exception, such as a null Obiekt or Wjazd, returns null, and Przeslij then
        /// reports Niepowodzenie.
        /// </summary>
        private byte[] Export()
        {
            try
            {
                // Image of 81 bytes indexed by register number, so register 80, ManufacturerKey_7,
                // is the last slot.
                byte[] outputPackage = new byte[81];
                {
                    //zapiszmy czas komputera na urządzeniu
                    DateTime teraz = DateTime.Now;
                    // Rounds the PC time to the nearest minute, so 12:40:45 is stored as 12:41 and
                    // 12:59:45 as 13:00.
                    if (teraz.Second >= 30)
                        teraz = teraz.AddMinutes(1);
                    outputPackage[(int)RejestryOdbiornika.AktualnaGodzina] = (byte)teraz.Hour;
                    outputPackage[(int)RejestryOdbiornika.AktualnaMinuta] = (byte)teraz.Minute;

                    outputPackage[(int)RejestryOdbiornika.AktualnyDzien] = (byte)teraz.Day;
                    outputPackage[(int)RejestryOdbiornika.AktualnyMiesiac] = (byte)teraz.Month;
                    // Only the year offset from 2000 is stored, in one byte.
                    outputPackage[(int)RejestryOdbiornika.AktualnyRok] = (byte)(teraz.Year - 2000);

                    // This throws when Import has set Obiekt or Wjazd to null, and the catch then
                    // returns null.
                    outputPackage[(int)RejestryOdbiornika.NumerObiektu_LSB] = (byte)Wjazd.Obiekt.Numer;
                    outputPackage[(int)RejestryOdbiornika.NumerObiektu_MSB] = (byte)(Wjazd.Obiekt.Numer >> 8);
                    outputPackage[(int)RejestryOdbiornika.NumerWjazdu] = (byte)Wjazd.Wjazd.Numer;

                    // AwariaBaterii is written before the OR operations below, so it sets the
                    // byte's base value.
                    outputPackage[(int)RejestryOdbiornika.ReakcjaNaSlabaBaterie] = (byte)AwariaBaterii;

                    if (OpoznionaReakcjaNaPiloty)
                        outputPackage[(int)RejestryOdbiornika.ReakcjaNaSlabaBaterie] |= 0b10000000;
                    // An empty delay is sent as 3. For example, "10" with the battery setting 1
                    // and the delay flag on gives 0x80 | 0x28 | 0x01 = 0xA9.
                    outputPackage[(int)RejestryOdbiornika.ReakcjaNaSlabaBaterie] |= (byte)((OpoznionaReakcjaNaPiloty_Czas == string.Empty ? 3 : int.Parse(OpoznionaReakcjaNaPiloty_Czas)) << 2);

                    if (RodzajPrzytrzymywaniaSygnalu == Kalendarz_RodzajPrzytrzymywaniaSygnalu.StalyStan)
                        outputPackage[(int)RejestryOdbiornika.SposobPodtrzymaniaOtwarcia] |= 0b10000000;
                    // An empty period is sent as 1. The mask keeps six bits, which 60 always fits.
                    outputPackage[(int)RejestryOdbiornika.SposobPodtrzymaniaOtwarcia] |= (byte)((OkresImpulsow == string.Empty ? 1 : int.Parse(OkresImpulsow)) & 0b00111111);
                }

                // The relay block starts at register 40, and its Size() must stay at two bytes. A
                // larger size would overwrite register 42, which was written above.
                Array.Copy(KonfiguracjaPrzekaznika.Export(), 0, outputPackage, (int)RejestryOdbiornika.KonfiguracjaPrzekaznika_LSB, KonfiguracjaPrzekaznika.Size());
                // The calendar starts at register 43 and must end before the NIP at register 68.
                Array.Copy(Kalendarz.Export(), 0, outputPackage, (int)RejestryOdbiornika.KalendarzDniWolne_nPracuje, Kalendarz.Size());

                Array.Copy(ManufacturerKey, 0, outputPackage, (int)RejestryOdbiornika.ManufacturerKey_0, ManufacturerKey.Length);
                Array.Copy(ManufacturerNIP, 0, outputPackage, (int)RejestryOdbiornika.ManufacturerNIP_0, ManufacturerNIP.Length);

                // Registers 0–30 are dropped, so the caller gets 50 bytes that start with
                // AktualnaGodzina.
                return outputPackage.Skip((int)RejestryOdbiornika.AktualnaGodzina).ToArray();
            }
            catch
            {
                return null;
            }
        }
      
    }
}
