using System.Text;

namespace VallaDor.Models
{
    /// <summary>
    /// Podpis pilota: 16 bajtów tekstu ASCII dopełnionego zerami
    /// </summary>
    public class Podpis
    {
        public byte[] Bytes { get; set; } = new byte[16];

        public string DisplayValue { get { return Encoding.ASCII.GetString(Bytes).TrimEnd('\0'); } }
    }
}
