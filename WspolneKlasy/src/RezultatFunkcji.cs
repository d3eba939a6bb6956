/*
 * Names three function outcomes; numbering starts at 1, so default zero matches no member.
 */
namespace WspolneKlasy
{
    public enum RezultatFunkcji
    {
        Powodzenie = 1,
        Niepowodzenie = 2,
        BrakOdpowiedziPuszki = 3,
    }
}
