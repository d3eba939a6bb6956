/*
 * Converts a relay setting to and from two bytes: byte 0 is the pulse time in seconds, and bit 1
 * of byte 1 selects bistable over monostable mode. CzasImpulsu is digit-only text clamped to the
 * range 1–30. Import writes the mode straight to its field and announces it. It then keeps the
 * TrybPracy setter closed for about a second, so a write made in reaction to that notification is
 * dropped rather than replacing the imported mode.
 */
using System.Linq;
using System.Windows.Threading;
using System.Threading;
using Prism.Mvvm;

namespace VallaDor.Models
{
    public class KonfiguracjaPrzekaznika : BindableBase
    {
        private const int sizeOf = 2;
        public static int Size()
        {
            return sizeOf;
        }

        /// <summary>
        /// Kept as text for binding; Export parses it and sends an empty value as the 1 s minimum.
        /// </summary>
        string _CzasImpulsu = "2";
        public string CzasImpulsu
        {
            get
            {
                return _CzasImpulsu;
            }
            set
            {
                //akceptuj tylko cyfry
                value = new string(value.Where(c => char.IsDigit(c)).ToArray());

                // For example, "a7" becomes "7", "45" clamps to "30" and "0" becomes "1". Input
                // with no digits leaves the field empty, and a digit string beyond int range also
                // empties it through the catch.
                if(value == null || value == string.Empty)
                {
                    SetProperty(ref _CzasImpulsu, string.Empty, nameof(CzasImpulsu));
                }
                else
                {
                    try
                    {
                        int czas = int.Parse(value);
                        if (czas > 30) czas = 30;   //maksymalnie 30 s
                        if (czas == 0) czas = 1;    //minimalnie 1 s
                        SetProperty(ref _CzasImpulsu, czas.ToString(), nameof(CzasImpulsu));
                    }
                    catch
                    {
                        SetProperty(ref _CzasImpulsu, string.Empty, nameof(CzasImpulsu));
                    }
                }
            }
        }

        /// <summary>
        /// While false, the TrybPracy setter drops every write; Import clears it and sets it again
        /// after its delay.
        /// </summary>
        bool _CanChange = true;

        KonfiguracjaPrzekaznika_TrybPracy _TrybPracy = KonfiguracjaPrzekaznika_TrybPracy.Monostabilny;
        public KonfiguracjaPrzekaznika_TrybPracy TrybPracy
        {
            get
            {
                return _TrybPracy;
            }
            set
            {
                if (!_CanChange)
                    return;

                SetProperty(ref _TrybPracy, value, nameof(TrybPracy));
            }
        }

        KonfiguracjaPrzekaznika_TrybBistabilny _TrybBistabilny = KonfiguracjaPrzekaznika_TrybBistabilny.NO;
        public KonfiguracjaPrzekaznika_TrybBistabilny TrybBistabilny
        {
            get
            {
                return _TrybBistabilny;
            }
            set
            {
                SetProperty(ref _TrybBistabilny, value, nameof(TrybBistabilny));
            }
        }


        public void Import(byte[] data)
        {
            // The mode goes straight into the field because the setter would ignore it now.
            _CanChange = false;
            if ((data[1] & (1 << 1)) == 0)//tryb pracy przełącznika (monostabilny/bistabilny)
                _TrybPracy = KonfiguracjaPrzekaznika_TrybPracy.Monostabilny;
            else
                _TrybPracy = KonfiguracjaPrzekaznika_TrybPracy.Bistabilny;

            RaisePropertyChanged(nameof(TrybPracy));
            // Invoke on the calling thread's own dispatcher runs the delegate before returning.
            // Import therefore waits about a second, with writes to TrybPracy blocked, before it
            // goes on to the pulse time.
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                Thread.Sleep(1000);
                _CanChange = true;
            });
            // Goes through the setter, so a stored 0 reads back as "1" and anything above 30 as
            // "30".
            CzasImpulsu = data[0].ToString();
        }

        public byte[] Export()
        {
            byte[] toret = new byte[Size()];

            // Only bit 1 of byte 1 is used; monostable mode leaves that byte 0.
            if (TrybPracy == KonfiguracjaPrzekaznika_TrybPracy.Bistabilny)
                toret[1] |= 1 << 1;
            // A pulse time up to 30 always fits in one byte; a cleared field goes as 0 does in the
            // setter, that is 1 s.
            toret[0] = (byte)(CzasImpulsu == string.Empty ? 1 : int.Parse(CzasImpulsu));

            return toret;
        }
    }
}
