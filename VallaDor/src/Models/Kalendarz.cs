/*
 * Converts a calendar setting to and from a 25-byte block. The block has one flag byte, then four
 * three-byte time windows for working days and four for free days. Kalendarz_Zdarzenie holds one
 * window as bindable text fields. Its setters keep only digits, clamp hours to 23 and minutes to
 * 59, and it packs or unpacks itself with ToBytes and GetFromBytes. Kalendarz keeps the enable
 * flag, seven free-day flags and two summary flags recomputed on every day change. Its Import and
 * Export walk the block at fixed offsets and hand each window to Kalendarz_Zdarzenie.
 */
using System;
using System.Linq;
using Prism.Mvvm;

namespace VallaDor.Models
{
    /// <summary>
    /// One activation–deactivation window. Times are kept as strings so that a bound text box can
    /// hold a cleared value. IsChecked decides whether ToBytes writes the packed times or the three
    /// 0xff marker bytes.
    /// </summary>
    public class Kalendarz_Zdarzenie:BindableBase
    {
        bool _IsChecked = false;
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                SetProperty(ref _IsChecked, value, nameof(IsChecked));
            }
        }

        /// <summary>
        /// Shared by all four time setters. While one of them is sanitizing, any nested set of any
        /// of the four on this object, for example from a PropertyChanged handler, stores its value
        /// as given, with no filtering or clamping. The finally blocks reset it even on early
        /// return or exception.
        /// </summary>
        bool myModification = false;

        string _GodzinaAktywacji = "0";
        public string GodzinaAktywacji
        {
            get
            {
                return _GodzinaAktywacji;
            }
            set
            {
                if(myModification)
                {
                    SetProperty(ref _GodzinaAktywacji, value, nameof(GodzinaAktywacji));
                }
                else
                {
                    myModification = true;
                    // Non-digits are dropped first, so "1a2" becomes "12". A null value makes
                    // Where throw inside the try, and the catch then stores an empty string.
                    try
                    {
                        //akceptuj tylko cyfry
                        value = new string(value.Where(c => char.IsDigit(c)).ToArray());

                        // A cleared hour is kept as an empty string, not 0, so the getter may
                        // return "". Anything parsing it must handle that; ToBytes treats it as 0.
                        if (value == null || value == string.Empty)
                        {
                            SetProperty(ref _GodzinaAktywacji, string.Empty, nameof(GodzinaAktywacji));
                            return;
                        }

                        // An unchanged value skips the parse; the finally still resets the flag.
                        if (value == _GodzinaAktywacji)
                            return;

                        // Parsing drops leading zeros, so "07" is stored as "7". A digit string
                        // beyond int range throws OverflowException, and the catch empties the
                        // field. Values above 23 clamp, so "30" is stored as "23".
                        int liczba = int.Parse(value);
                        if (liczba > 23) liczba = 23;   //maksymalnie '23'
                        SetProperty(ref _GodzinaAktywacji, liczba.ToString(), nameof(GodzinaAktywacji));
                    }
                    catch
                    {
                        SetProperty(ref _GodzinaAktywacji, string.Empty, nameof(GodzinaAktywacji));
                    }
                    finally
                    {
                        myModification = false;
                    }
                }
            }
        }

        string _MinutaAktywacji = "00";
        public string MinutaAktywacji
        {
            get
            {
                return _MinutaAktywacji;
            }
            set
            {
                if (myModification)
                {
                    SetProperty(ref _MinutaAktywacji, value, nameof(MinutaAktywacji));
                }
                else
                {
                    myModification = true;
                    try
                    {
                        //akceptuj tylko cyfry
                        value = new string(value.Where(c => char.IsDigit(c)).ToArray());
                        value.TrimStart(new char[] { '0' });
                        // Unlike the hour, a minute with no digits becomes "0" and is stored as
                        // "00", so a cleared minute never stays empty.
                        if (value == string.Empty)
                            value = "0";

                        if (value == null || value == string.Empty)
                        {
                            SetProperty(ref _MinutaAktywacji, string.Empty, nameof(MinutaAktywacji));
                            return;
                        }

                        // The comparison is with the padded stored text, so "5" never matches
                        // "05"; it goes through the parse and ends as "05" again.
                        if (value == _MinutaAktywacji)
                            return;

                        int liczba = int.Parse(value);
                        if (liczba > 59) liczba = 59;   //maksymalnie '59'
                        // Minutes are always stored two digits wide: 7 becomes "07", and 75 clamps
                        // to 59 and becomes "59". The catch empties the field only when the parse
                        // fails, for example on an overflowing digit string.
                        SetProperty(ref _MinutaAktywacji, liczba.ToString().PadLeft(2, '0'), nameof(MinutaAktywacji));
                    }
                    catch
                    {
                        SetProperty(ref _MinutaAktywacji, string.Empty, nameof(MinutaAktywacji));
                    }
                    finally
                    {
                        myModification = false;
                    }
                }
            }
        }
        
        string _GodzinaDeaktywacji = "0";
        public string GodzinaDeaktywacji
        {
            get
            {
                return _GodzinaDeaktywacji;
            }
            // Same rules as GodzinaAktywacji: digits only, empty stays empty, values above 23
            // clamp to 23, and an overflow empties the field.
            set
            {
                if (myModification)
                {
                    SetProperty(ref _GodzinaDeaktywacji, value, nameof(GodzinaDeaktywacji));
                }
                else
                {
                    myModification = true;
                    try
                    {
                        //akceptuj tylko cyfry
                        value = new string(value.Where(c => char.IsDigit(c)).ToArray());

                        if (value == null || value == string.Empty)
                        {
                            SetProperty(ref _GodzinaDeaktywacji, string.Empty, nameof(GodzinaDeaktywacji));
                            return;
                        }

                        if (value == _GodzinaDeaktywacji)
                            return;

                        int liczba = int.Parse(value);
                        if (liczba > 23) liczba = 23;   //maksymalnie '23'
                        SetProperty(ref _GodzinaDeaktywacji, liczba.ToString(), nameof(GodzinaDeaktywacji));
                    }
                    catch
                    {
                        SetProperty(ref _GodzinaDeaktywacji, string.Empty, nameof(GodzinaDeaktywacji));
                    }
                    finally
                    {
                        myModification = false;
                    }
                }
            }
        }

        string _MinutaDeaktywacji = "00";
        public string MinutaDeaktywacji
        {
            get
            {
                return _MinutaDeaktywacji;
            }
            // Same rules as MinutaAktywacji: no digits gives "00", and values are padded to two
            // digits and clamped to 59.
            set
            {
                if (myModification)
                {
                    SetProperty(ref _MinutaDeaktywacji, value, nameof(MinutaDeaktywacji));
                }
                else
                {
                    myModification = true;
                    try
                    {
                        //akceptuj tylko cyfry
                        value = new string(value.Where(c => char.IsDigit(c)).ToArray());
                        value.TrimStart(new char[] { '0' });
                        if (value == string.Empty)
                            value = "0";

                        if (value == null || value == string.Empty)
                        {
                            SetProperty(ref _MinutaDeaktywacji, string.Empty, nameof(MinutaDeaktywacji));
                            return;
                        }

                        if (value == _MinutaDeaktywacji)
                            return;

                        int liczba = int.Parse(value);
                        if (liczba > 59) liczba = 59;   //maksymalnie '59'
                        SetProperty(ref _MinutaDeaktywacji, liczba.ToString().PadLeft(2, '0'), nameof(MinutaDeaktywacji));
                    }
                    catch
                    {
                        SetProperty(ref _MinutaDeaktywacji, string.Empty, nameof(MinutaDeaktywacji));
                    }
                    finally
                    {
                        myModification = false;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the deactivation time forward so that it lies after the activation time. If the
        /// deactivation hour is earlier, it first takes the activation hour. Then, with equal hours
        /// and a deactivation minute not later, deactivation becomes one minute after activation:
        /// 10:40–10:20 gives 10:40–10:41, and 10:59–10:30 gives 10:59–11:00. The assignments go
        /// through the setters, so results are padded and clamped there. An empty field makes
        /// int.Parse throw, and the empty catch keeps whatever was already changed.
        /// </summary>
        private void Check_EditingAktywacja()
        {
            try
            {
                //żeby czas deaktywacji nie był mniejszy od czasu aktywacji
                if (int.Parse(GodzinaDeaktywacji) < int.Parse(GodzinaAktywacji)) //ustawiona godzina aktywacji jest większa
                {
                    GodzinaDeaktywacji = GodzinaAktywacji;
                }

                if (int.Parse(GodzinaDeaktywacji) == int.Parse(GodzinaAktywacji))   //ustawione takie same godziny
                {
                    if (int.Parse(MinutaDeaktywacji) <= int.Parse(MinutaAktywacji))//ustawiona minuta aktywacji jest większa lub równa
                    {
                        if (int.Parse(MinutaAktywacji) == 59)
                        {
                            MinutaDeaktywacji = "00";
                            GodzinaDeaktywacji = (int.Parse(GodzinaAktywacji) + 1).ToString();
                        }
                        else
                        {
                            MinutaDeaktywacji = (int.Parse(MinutaAktywacji) + 1).ToString();
                        }
                    }
                }
            }
            catch 
            {

            }
        }
        
        /// <summary>
        /// Pulls the activation time back so that it lies before the deactivation time. A later
        /// activation hour first drops to the deactivation hour. With equal hours and a
        /// deactivation minute not later, activation becomes one minute before deactivation:
        /// 8:40–8:20 gives 8:19–8:20, and 9:30–9:00 gives 8:59–9:00. At hour 0 there is no earlier
        /// hour to borrow from, so the activation minute becomes "00". Parse failures on empty
        /// fields are swallowed.
        /// </summary>
        private void Check_EditingDeaktywacja()
        {
            try
            {
                //żeby czas aktywacji nie był większy od czasu deaktywacji
                if (int.Parse(GodzinaDeaktywacji) < int.Parse(GodzinaAktywacji)) //ustawiona godzina deaktywacji jest mniejsza
                {
                    GodzinaAktywacji = GodzinaDeaktywacji;
                }

                if (int.Parse(GodzinaDeaktywacji) == int.Parse(GodzinaAktywacji))   //ustawione takie same godziny
                {
                    if (int.Parse(MinutaDeaktywacji) <= int.Parse(MinutaAktywacji))//ustawiona minuta deaktywacji jest mniejsza lub równa
                    {
                        if (int.Parse(GodzinaDeaktywacji) > 0)
                        {
                            if (int.Parse(MinutaDeaktywacji) == 0)
                            {
                                MinutaAktywacji = "59";
                                GodzinaAktywacji = (int.Parse(GodzinaDeaktywacji) - 1).ToString();
                            }
                            else
                            {
                                MinutaAktywacji = (int.Parse(MinutaDeaktywacji) - 1).ToString();
                            }
                        }
                        else
                        {
                            MinutaAktywacji = "00";
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Byte 0 bits 0–4 hold the activation hour, and bits 5–7 the low three bits of the
        /// activation minute. Byte 1 bits 0–2 hold that minute's high three bits, and bits 3–7 the
        /// deactivation hour. Byte 2 bits 0–5 hold the deactivation minute. data needs at least
        /// three elements.
        /// </summary>
        public static Kalendarz_Zdarzenie GetFromBytes(byte[] data)
        {
            if (0xff == data[0] && 0xff == data[1] && 0xff == data[2])
                return new Kalendarz_Zdarzenie();

            Kalendarz_Zdarzenie toret = new Kalendarz_Zdarzenie();

            // Any pattern other than the three-0xff marker counts as an active window.
            toret.IsChecked = true;

            // For example, bytes 0x2A 0x52 0x1E decode as follows. The activation hour is 0x2A &
            // 0x1F = 10 and its minute is 1 + (2 << 3) = 17. The deactivation hour is 0x50 >> 3 =
            // 10 and its minute is 30, giving 10:17–10:30. The fields can hold hours up to 31 and
            // minutes up to 63; the setters on the new object clamp these to 23 and 59.
            toret.GodzinaAktywacji = (data[0] & 0x1f).ToString();
            toret.MinutaAktywacji = (((data[0] & 0xe0) >> 5) + ((data[1] & 0x07) << 3)).ToString().PadLeft(2, '0');

            toret.GodzinaDeaktywacji = ((data[1] & 0xf8) >> 3).ToString();
            toret.MinutaDeaktywacji = (data[2] & 0x3f).ToString().PadLeft(2, '0');

            return toret;
        }

        /// <summary>
        /// Reverse of GetFromBytes; an unchecked window becomes three 0xff bytes, which
        /// GetFromBytes reads back as an unchecked default. A field the user cleared counts as 0,
        /// as an empty minute does in its setter.
        /// </summary>
        public byte[] ToBytes()
        {
            if (!IsChecked)
                return new byte[] { 0xff, 0xff, 0xff };

            Func<string, int> liczba = pole => pole == string.Empty ? 0 : int.Parse(pole);
            // The byte casts keep only the low eight bits, so byte 0 holds just the minute's low
            // three bits. For 10:17–10:30: (17 << 5) | 10 = 554 casts to 42 (0x2A), (10 << 3) |
            // (17 >> 3) = 82 (0x52), and the last byte is 30 (0x1E), matching GetFromBytes.
            return new byte[]
            {
                (byte)((liczba(MinutaAktywacji) << 5) | liczba(GodzinaAktywacji)),
                (byte)((liczba(GodzinaDeaktywacji) << 3) | (liczba(MinutaAktywacji) >> 3)),
                (byte)liczba(MinutaDeaktywacji)
            };
        }
    }
    /// <summary>
    /// Each free-day flag and both summary flags bind on their own. Each window array holds four
    /// entries, created by the constructor and replaced element by element on import.
    /// </summary>
    public class Kalendarz:BindableBase
    {
        /// <summary>
        /// 1 flag byte + 4 × 3 working-day bytes + 4 × 3 free-day bytes = 25.
        /// </summary>
        private const int sizeOf = 25;
        public static int Size()
        {
            return sizeOf;
        }

        bool _OpcjaKalendarzJestWlaczona = false;
        public bool OpcjaKalendarzJestWlaczona
        {
            get
            {
                return _OpcjaKalendarzJestWlaczona;
            }
            set
            {
                SetProperty(ref _OpcjaKalendarzJestWlaczona, value, nameof(OpcjaKalendarzJestWlaczona));
            }
        }

        /// <summary>
        /// Both summary flags start true, which is what Update_DniWolne computes for the defaults:
        /// Saturday and Sunday free, all other days working.
        /// </summary>
        bool _nDniWolne_Zaden = true;
        public bool nDniWolne_Zaden
        {
            get
            {
                return _nDniWolne_Zaden;
            }
            set
            {
                SetProperty(ref _nDniWolne_Zaden, value, nameof(nDniWolne_Zaden));
            }
        }
        
        bool _nDniWolne_Wszystkie = true;
        public bool nDniWolne_Wszystkie
        {
            get
            {
                return _nDniWolne_Wszystkie;
            }
            set
            {
                SetProperty(ref _nDniWolne_Wszystkie, value, nameof(nDniWolne_Wszystkie));
            }
        }

        /// <summary>
        /// nDniWolne_Zaden ends true when at least one day is free, and nDniWolne_Wszystkie ends
        /// true when at least one day is not. With only Saturday and Sunday both are true. With no
        /// free day nDniWolne_Zaden is false; with all seven free nDniWolne_Wszystkie is false.
        /// </summary>
        private void Update_DniWolne()
        {
            bool nZaden = true;
            if (true == DniWolne_Poniedzialek
                || true == DniWolne_Wtorek
                || true == DniWolne_Sroda
                || true == DniWolne_Czwartek
                || true == DniWolne_Piatek
                || true == DniWolne_Sobota
                || true == DniWolne_Niedziela)
                nZaden = false;
            nDniWolne_Zaden = !nZaden;

            bool nWszystkie = true;
            if (false == DniWolne_Poniedzialek
                || false == DniWolne_Wtorek
                || false == DniWolne_Sroda
                || false == DniWolne_Czwartek
                || false == DniWolne_Piatek
                || false == DniWolne_Sobota
                || false == DniWolne_Niedziela)
                nWszystkie = false;

            nDniWolne_Wszystkie = !nWszystkie;
        }
        
        bool _DniWolne_Poniedzialek = false;
        public bool DniWolne_Poniedzialek
        {
            get
            {
                return _DniWolne_Poniedzialek;
            }
            set
            {
                SetProperty(ref _DniWolne_Poniedzialek, value, nameof(DniWolne_Poniedzialek));
                // Recomputed after every set, even when the value did not change, so the summary
                // flags follow the seven day fields.
                Update_DniWolne();
            }
        }

        bool _DniWolne_Wtorek = false;
        public bool DniWolne_Wtorek
        {
            get
            {
                return _DniWolne_Wtorek;
            }
            set
            {
                SetProperty(ref _DniWolne_Wtorek, value, nameof(DniWolne_Wtorek));
                Update_DniWolne();
            }
        }

        bool _DniWolne_Sroda = false;
        public bool DniWolne_Sroda
        {
            get
            {
                return _DniWolne_Sroda;
            }
            set
            {
                SetProperty(ref _DniWolne_Sroda, value, nameof(DniWolne_Sroda));
                Update_DniWolne();
            }
        }

        bool _DniWolne_Czwartek = false;
        public bool DniWolne_Czwartek
        {
            get
            {
                return _DniWolne_Czwartek;
            }
            set
            {
                SetProperty(ref _DniWolne_Czwartek, value, nameof(DniWolne_Czwartek));
                Update_DniWolne();
            }
        }

        bool _DniWolne_Piatek = false;
        public bool DniWolne_Piatek
        {
            get
            {
                return _DniWolne_Piatek;
            }
            set
            {
                SetProperty(ref _DniWolne_Piatek, value, nameof(DniWolne_Piatek));
                Update_DniWolne();
            }
        }

        bool _DniWolne_Sobota = true;
        public bool DniWolne_Sobota
        {
            get
            {
                return _DniWolne_Sobota;
            }
            set
            {
                SetProperty(ref _DniWolne_Sobota, value, nameof(DniWolne_Sobota));
                Update_DniWolne();
            }
        }

        bool _DniWolne_Niedziela = true;
        public bool DniWolne_Niedziela
        {
            get
            {
                return _DniWolne_Niedziela;
            }
            set
            {
                SetProperty(ref _DniWolne_Niedziela, value, nameof(DniWolne_Niedziela));
                Update_DniWolne();
            }
        }

        /// <summary>
        /// Import and Export address entries 0–3 by offset, so a replacement array with fewer than
        /// four entries makes them throw.
        /// </summary>
        Kalendarz_Zdarzenie[] _ZdarzeniaDniPracujace = new Kalendarz_Zdarzenie[4];
        public Kalendarz_Zdarzenie[] ZdarzeniaDniPracujace
        {
            get
            {
                return _ZdarzeniaDniPracujace;
            }
            set
            {
                SetProperty(ref _ZdarzeniaDniPracujace, value, nameof(ZdarzeniaDniPracujace));
            }
        }

        Kalendarz_Zdarzenie[] _ZdarzeniaDniWolne = new Kalendarz_Zdarzenie[4];
        public Kalendarz_Zdarzenie[] ZdarzeniaDniWolne
        {
            get
            {
                return _ZdarzeniaDniWolne;
            }
            set
            {
                SetProperty(ref _ZdarzeniaDniWolne, value, nameof(ZdarzeniaDniWolne));
            }
        }

        /// <summary>
        /// Fills both arrays with unchecked default windows, so Export can call ToBytes on every
        /// entry from the start.
        /// </summary>
        public Kalendarz()
        {
            for(int i=0;i<4;++i)
            {
                ZdarzeniaDniPracujace[i] = new Kalendarz_Zdarzenie();
                ZdarzeniaDniWolne[i] = new Kalendarz_Zdarzenie();
            }
        }

        /// <summary>
        /// Reads a block laid out as Export writes it. Bit 7 of byte 0 is the enable flag. When it
        /// is clear, only byte 0 is read, the free-day flags keep their current values and all
        /// eight windows become unchecked defaults. When it is set, data needs at least 25 bytes.
        /// </summary>
        public void Import(byte[] data)
        {
            byte[] temp = new byte[3];

            OpcjaKalendarzJestWlaczona = ((data[0] & (1 << 7)) != 0);
            if (OpcjaKalendarzJestWlaczona)
            {
                // Bit 0 is Sunday and bits 1–6 are Monday to Saturday. Each assignment also
                // recomputes the summary flags.
                DniWolne_Niedziela = ((data[0] & (1 << 0)) != 0);
                DniWolne_Poniedzialek = ((data[0] & (1 << 1)) != 0);
                DniWolne_Wtorek = ((data[0] & (1 << 2)) != 0);
                DniWolne_Sroda = ((data[0] & (1 << 3)) != 0);
                DniWolne_Czwartek = ((data[0] & (1 << 4)) != 0);
                DniWolne_Piatek = ((data[0] & (1 << 5)) != 0);
                DniWolne_Sobota = ((data[0] & (1 << 6)) != 0);

                for (int i = 0; i < 4; i++)
                {
                    // temp is reused for every window, because GetFromBytes reads its bytes into a
                    // new object before the next copy overwrites them. Working-day entry i starts
                    // at 1 + 3i, that is at bytes 1, 4, 7 and 10.
                    Array.Copy(data, 1 + 3 * i, temp, 0, 3);
                    ZdarzeniaDniPracujace[i] = Kalendarz_Zdarzenie.GetFromBytes(temp);
                }
                for (int i = 0; i < 4; i++)
                {
                    // Free-day windows follow the twelve working-day bytes, at bytes 13, 16, 19
                    // and 22.
                    Array.Copy(data, 1 + 3 * 4 + 3 * i, temp, 0, 3);
                    ZdarzeniaDniWolne[i] = Kalendarz_Zdarzenie.GetFromBytes(temp);
                }

                // Replacing array elements raises no notification by itself, so both array
                // properties are announced here for bindings to refresh.
                RaisePropertyChanged(nameof(ZdarzeniaDniPracujace));
                RaisePropertyChanged(nameof(ZdarzeniaDniWolne));
            }
            else
            {
                for(int i=0;i<4;++i)
                {
                    ZdarzeniaDniPracujace[i] = new Kalendarz_Zdarzenie();
                    ZdarzeniaDniWolne[i] = new Kalendarz_Zdarzenie();
                }
                RaisePropertyChanged(nameof(ZdarzeniaDniPracujace));
                RaisePropertyChanged(nameof(ZdarzeniaDniWolne));
            }
        }
        /// <summary>
        /// Byte 0 holds the enable bit and the seven free-day bits, and each window's three ToBytes
        /// bytes go at the offsets Import reads. An unchecked window is written as three 0xff
        /// bytes. With the option off the whole block is zero, which Import reads back as disabled.
        /// For example, enabled with Saturday and Sunday free gives byte 0 = 0x80 | 0x40 | 0x01 =
        /// 0xC1.
        /// </summary>
        public byte[] Export()
        {
            byte[] toret = new byte[Size()];

            if (OpcjaKalendarzJestWlaczona)
            {
                toret[0] |= 1 << 7;
                if (DniWolne_Niedziela) toret[0] |= 1 << 0;
                if (DniWolne_Poniedzialek) toret[0] |= 1 << 1;
                if (DniWolne_Wtorek) toret[0] |= 1 << 2;
                if (DniWolne_Sroda) toret[0] |= 1 << 3;
                if (DniWolne_Czwartek) toret[0] |= 1 << 4;
                if (DniWolne_Piatek) toret[0] |= 1 << 5;
                if (DniWolne_Sobota) toret[0] |= 1 << 6;

                for(int i=0;i<4;++i)
                {
                    Array.Copy(ZdarzeniaDniPracujace[i].ToBytes(), 0, toret, 1 + 3 * i, 3);
                }

                for (int i = 0; i < 4; ++i)
                {
                    Array.Copy(ZdarzeniaDniWolne[i].ToBytes(), 0, toret, 1 + 3 * 4 + 3 * i, 3);
                }
            }
            else
            {
                toret[0] = 0;
                for (int i = 1; i < toret.Length; i++)
                    toret[i] = 0;
            }

            return toret;
        }
    }
}
