/*
 * Holds a bindable record in which assigning SerialByte decodes a creation date packed into its
 * bits and notifies listeners of both properties, while IsBlocked keeps a matching status string
 * in step.
 */
using Prism.Mvvm;
using System;

namespace VallaDor.Models
{
    public class OdczytanyPilotOdbiornika : BindableBase
    {
        public ushort Sector = 0;
        public byte Position = 0;

        public int _LiczbaPorzadkowa = 0;
        public int LiczbaPorzadkowa { get { return _LiczbaPorzadkowa; } set { SetProperty(ref _LiczbaPorzadkowa, value); } }

        private string _Podpis;
        public string Podpis { get { return _Podpis; } set { SetProperty(ref _Podpis, value); } }

        private string _Opis;
        public string Opis { get { return _Opis; } set { SetProperty(ref _Opis, value); } }

        private string _DataWaznosci = "-";
        public string DataWaznosci { get { return _DataWaznosci; } set { SetProperty(ref _DataWaznosci, value); } }

        private string _DataStworzenia;
        public string DataStworzenia { get { return _DataStworzenia; } }

        private byte[] _SerialByte;
        /// <summary>
        /// Needs at least four bytes. DataStworzenia is recomputed on every assignment, which is
        /// why it has no setter.
        /// </summary>
        public byte[] SerialByte { get { return _SerialByte; } set { SetProperty(ref _SerialByte, value); SetProperty(ref _DataStworzenia, OdczytajDateStworzenia(), nameof(DataStworzenia)); } }

        public string Serial { get { return BitConverter.ToString(SerialByte); } }


        private bool _IsBlocked;
        /// <summary>
        /// The status text is rewritten even when the value is unchanged, and it stays null until
        /// IsBlocked is first set.
        /// </summary>
        public bool IsBlocked { get { return _IsBlocked; } set { SetProperty(ref _IsBlocked, value); if (value) IsBlocked_String = "Zablokowany"; else IsBlocked_String = "Odblokowany"; } }

        private string _IsBlocked_String;
        public string IsBlocked_String { get { return _IsBlocked_String; } set { SetProperty(ref _IsBlocked_String, value); } }

        private string OdczytajDateStworzenia()
        {
            // Five-bit year offset, so years 2018 to 2049; e.g. byte3=0x01, byte2=0x80 gives
            // 2018+2+1=2021.
            int _rok = 2018 + ((SerialByte[3] & 0b00001111) << 1) + ((SerialByte[2] >> 7) & 0b00000001); //dolicz rok stworzenia
            // Nine-bit day of year; byte2=0x80, byte1=0x40 gives 1, i.e. January 1.
            int _dzien = ((SerialByte[2] & 0b01111111) << 2) + ((SerialByte[1] >> 6) & 0b00000011); //dolicz dzień stworzenia
            // Day 0 lands on December 31 of the prior year; overlarge days roll forward.
            DateTime _dataStworzenia = (new DateTime(_rok, 1, 1)).AddDays(_dzien - 1); //Dodaj dni do 1-go stycznia danego roku

            return _dataStworzenia.ToShortDateString();
        }
    }
}
