using System.Linq;

namespace VallaDor.Models
{
    public static class ManufacturerKeyGenerator
    {
        /// <summary>
        /// NIP z 10 cyfr (kreski pomijane) jako 5 bajtów BCD, tak jak zapisują go odbiorniki i piloty:
        /// "1234567890" daje 0x12 0x34 0x56 0x78 0x90
        /// </summary>
        public static byte[] ConvertNIPStringToBytes(string NIP)
        {
            string cyfry = new string(NIP.Where(char.IsDigit).ToArray());
            byte[] wynik = new byte[5];
            for (int i = 0; i < 5; i++)
                wynik[i] = (byte)(((cyfry[2 * i] - '0') << 4) | (cyfry[2 * i + 1] - '0'));
            return wynik;
        }
    }
}
