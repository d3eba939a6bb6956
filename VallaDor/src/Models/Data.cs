using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Windows.Interop;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace VallaDor.Models
{
    public class Grupa : BindableBase
    {
        private bool _IsBlocked;

        /// <summary>
        /// Number 0 shows as "WSZYSTKIE"; the colon appears only with a non-empty description, e.g.
        /// 3 and "Brama" give "3: Brama", while 3 with null gives "3". No change notification is
        /// raised for Nazwa when Numer or Opis changes.
        /// </summary>
        public string Nazwa
        {
            get
            {
                if (Numer != 0)
                    return Numer + (Opis != string.Empty && (Opis != null) ? ": " : string.Empty) + Opis;
                else
                    return "WSZYSTKIE";
            }

        }

        public byte Numer { get; set; }

        public string Opis { get; set; }


        public bool IsBlocked
        {
            get
            {
                return _IsBlocked;
            }
            set
            {
                SetProperty(ref _IsBlocked, value);
            }
        }

        /// <summary>
        /// Derived from IsBlocked, but raises no notification of its own when IsBlocked changes.
        /// </summary>
        public string IsBlocked_String
        {
            get
            {
                return IsBlocked ? "Zablokowany" : "Odblokowany";
            }
        }

        public bool IsMachingTheSearchCriteria
        {
            get
            {
                return _IsMachingTheSearchCriteria;
            }
            set
            {
                SetProperty(ref _IsMachingTheSearchCriteria, value);
            }
        }

        private bool _IsMachingTheSearchCriteria = true;


        public static byte GetNextNumber(ObservableCollection<Grupa> list)
        {
            List<int> numbers_list = new List<int>();

            foreach (var _data in list)
                numbers_list.Add(_data.Numer);
            // Returns the smallest unused number in 1..127, e.g. with 1, 2 and 4 taken it gives 3;
            // when all 127 are taken, FirstOrDefault yields 0, which Nazwa shows as "WSZYSTKIE".
            return (byte)Enumerable.Range(1, Byte.MaxValue - 128).Except(numbers_list).FirstOrDefault();
        }

        /// <summary>
        /// Case-insensitive substring match on the description or the decimal number, e.g. "1"
        /// matches numbers 1, 10 and 21; a null or empty pattern marks every item as matching.
        /// </summary>
        public static void UpdateSearchCriteria(ObservableCollection<Grupa> list, string pattern)
        {
            if (pattern == string.Empty || pattern == null)
            {
                foreach (var obj in list)
                    obj.IsMachingTheSearchCriteria = true;
            }
            else
            {
                foreach (var obj in list)
                {
                    obj.IsMachingTheSearchCriteria = (obj.Opis != null && obj.Opis.ToLower().Contains(pattern.ToLower())) || obj.Numer.ToString().ToLower().Contains(pattern.ToLower());
                }
            }
        }
    }

    public class Wjazd : BindableBase
    {
        /// <summary>
        /// Computed from Numer and Opis, so it is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public string Nazwa
        {
            get
            {
                if (Numer != 0)
                    return Numer + (Opis != string.Empty && (Opis != null) ? ": " : string.Empty) + Opis;
                else
                    return "WSZYSTKIE";
            }

        }
        public byte Numer { get; set; }

        private string _Opis;
        public string Opis
        {
            get
            {
                return _Opis;
            }


            set
            {
                SetProperty(ref _Opis, value);
            }
        }

        public bool IsMachingTheSearchCriteria
        {
            get
            {
                return _IsMachingTheSearchCriteria;
            }
            set
            {
                SetProperty(ref _IsMachingTheSearchCriteria, value);
            }
        }

        [JsonIgnore]
        private bool _IsMachingTheSearchCriteria = true;

        public static byte GetNextNumber(ObservableCollection<Wjazd> list)
        {
            List<int> numbers_list = new List<int>();

            foreach (var _data in list)
                numbers_list.Add(_data.Numer);
            // Smallest free number in 1..255; with all 255 taken, the result is 0.
            return (byte)Enumerable.Range(1, Byte.MaxValue).Except(numbers_list).FirstOrDefault();
        }

        public static void UpdateSearchCriteria(ObservableCollection<Wjazd> list, string pattern)
        {
            if (pattern == string.Empty || pattern == null)
            {
                foreach (var obj in list)
                    obj.IsMachingTheSearchCriteria = true;
            }
            else
            {
                foreach (var obj in list)
                {
                    obj.IsMachingTheSearchCriteria = (obj.Opis != null && obj.Opis.ToLower().Contains(pattern.ToLower())) || obj.Numer.ToString().ToLower().Contains(pattern.ToLower());
                }
            }
        }
    }

    public class Obiekt : BindableBase
    {
        [JsonIgnore]
        public string Nazwa
        {
            get
            {
                if (Numer != 0)
                    return Numer + (Opis != string.Empty && (Opis != null) ? ": " : string.Empty) + Opis;
                else
                    return "WSZYSTKIE";
            }

        }
        /// <summary>
        /// A ushort, unlike the byte numbers of Grupa and Wjazd, so numbers can reach 65535.
        /// </summary>
        public ushort Numer { get; set; }

        private string _Opis;

        public string Opis
        {
            get
            {
                return _Opis;
            }


            set
            {
                SetProperty(ref _Opis, value);
            }
        }

        private ObservableCollection<Wjazd> _Wjazdy;
        public ObservableCollection<Wjazd> Wjazdy
        {
            get
            {
                return _Wjazdy;
            }


            set
            {
                SetProperty(ref _Wjazdy, value);
            }
        }

        public bool IsMachingTheSearchCriteria
        {
            get
            {
                return _IsMachingTheSearchCriteria;
            }
            set
            {
                SetProperty(ref _IsMachingTheSearchCriteria, value);
            }
        }

        private bool _IsMachingTheSearchCriteria = true;

        public static void UpdateSearchCriteria(ObservableCollection<Obiekt> list, string pattern)
        {
            if (pattern == string.Empty || pattern == null)
            {
                foreach (var obj in list)
                    obj.IsMachingTheSearchCriteria = true;
            }
            else
            {
                foreach (var obj in list)
                {
                    obj.IsMachingTheSearchCriteria = (obj.Opis != null && obj.Opis.ToLower().Contains(pattern.ToLower())) || obj.Numer.ToString().ToLower().Contains(pattern.ToLower());
                }
            }
        }


        public static ushort GetNextNumber(ObservableCollection<Obiekt> list)
        {
            List<int> numbers_list = new List<int>();

            foreach (var _data in list)
                numbers_list.Add(_data.Numer);
            // Smallest free number in 1..65535; with all taken, the result is 0, shown as
            // "WSZYSTKIE".
            return (ushort)Enumerable.Range(1, UInt16.MaxValue).Except(numbers_list).FirstOrDefault();

        }
    }

    public class Przycisk_Wjazd : BindableBase
    {
        private int _Klawisz;
        public int Klawisz
        {
            get
            {
                return _Klawisz;
            }


            set
            {
                SetProperty(ref _Klawisz, value);
            }
        }

        private Obiekt _Obiekt;
        public Obiekt Obiekt
        {
            get
            {
                return _Obiekt;
            }


            set
            {
                SetProperty(ref _Obiekt, value);
            }
        }

        private Wjazd _Wjazd;
        public Wjazd Wjazd
        {
            get
            {
                return _Wjazd;
            }


            set
            {
                SetProperty(ref _Wjazd, value);
            }
        }
    }


    public class Przycisk : BindableBase
    {
        private Przycisk_Wjazd[] _Wjazdy;

        /// <summary>
        /// Only assigning a new array raises a notification; replacing an element in place does
        /// not.
        /// </summary>
        public Przycisk_Wjazd[] Wjazdy
        {
            get
            {
                return _Wjazdy;
            }


            set
            {
                SetProperty(ref _Wjazdy, value);
            }
        }

        private Grupa _WybranaGrupaDoBlokowaniaPilota;
        public Grupa WybranaGrupaDoBlokowaniaPilota
        {
            get
            {
                return _WybranaGrupaDoBlokowaniaPilota;
            }


            set
            {
                SetProperty(ref _WybranaGrupaDoBlokowaniaPilota, value);
            }
        }

        private string _WybranPodpisPilota;
        public string WybranPodpisPilota
        {
            get
            {
                return _WybranPodpisPilota;
            }


            set
            {
                // Text longer than 16 characters is dropped and the old value kept, with no
                // notification; a null value throws here.
                if (value.Length > 16)
                    return;
                SetProperty(ref _WybranPodpisPilota, value);
            }
        }
    }

    public class AkcjaPrzycisku : BindableBase
    {
        public static int MaksymalnaLiczbaAkcji_ID_Serwisowy = 25;
        public static int MaksymalnaLiczbaAkcji_BlokujacyPiloty = 5;
        public static int MaksymalnaLiczbaAkcji_BlokujacyKalendarz = 20;

        private WybranyKlawiszEnum _Klawisz;
        public WybranyKlawiszEnum Klawisz
        {
            get
            {
                return _Klawisz;
            }


            set
            {
                SetProperty(ref _Klawisz, value);
            }
        }

        private Obiekt _Obiekt;
        public Obiekt Obiekt
        {
            get
            {
                return _Obiekt;
            }


            set
            {
                SetProperty(ref _Obiekt, value);
            }
        }

        private Wjazd _Wjazd;
        public Wjazd Wjazd
        {
            get
            {
                return _Wjazd;
            }


            set
            {
                SetProperty(ref _Wjazd, value);
            }
        }


        private Podpis _Podpis;
        public Podpis Podpis
        {
            get
            {
                return _Podpis;
            }


            set
            {
                SetProperty(ref _Podpis, value);
            }
        }

        private bool _Funkcja_Blokuj_nOdblokuj;
        public bool Funkcja_Blokuj_nOdblokuj
        {
            get
            {
                return _Funkcja_Blokuj_nOdblokuj;
            }


            set
            {
                SetProperty(ref _Funkcja_Blokuj_nOdblokuj, value);
            }
        }
    }


    /// <summary>
    /// Plain properties with no change notification, unlike the other model classes here.
    /// </summary>
    public class Pilot
    {
        public TypPilotaEnum TypPilota { get; set; }
        public bool Grupa { get; set; }
        public DateTime DataWaznosci { get; set; }
        public Przycisk[] Przyciski { get; set; }
        public string Podpis { get; set; }
        public string NowyPodpis { get; set; }
        public string Opis { get; set; }
    }
}
