/*
 * Holds a settable pair of single bytes, Adres and Wartosc, each 0 to 255.
 */
namespace WspolneKlasy
{
    public class UstawienieRejestru
    {
        public byte Adres { get; set; }
        public byte Wartosc { get; set; }
    }
}
