/*
 * Device commands as an int-backed enum, numbered one through six.
 */
namespace ObslugaUrzadzenia
{
    public enum KomendaUrzadzenia : int
    {
        HejoChceZTobaGadac = 1,
        PrzedstawSie = 2,
        OdezwijSie = 3,
        Zapisz = 4,
        Odczytaj = 5,
        Wersja = 6
    }
}
