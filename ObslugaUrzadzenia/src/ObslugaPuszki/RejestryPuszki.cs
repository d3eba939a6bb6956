namespace ObslugaPuszki.RejestryPuszki
{
    /// <summary>
    /// Tor radiowy puszki
    /// </summary>
    public enum Radio : byte
    {
        HCS_TRYB_NASLUCH = 0,
        serwisowy = 1,
        _27MHz_Repeater = 2,
    }
}
