namespace VallaDor.Models
{
    /// <summary>
    /// Układ klawiszy pilota; zapisywany jako bajt w obrazie EEPROM pilota
    /// </summary>
    public enum PilotKlawiszeEnum : byte
    {
        _1, _2, _3l, _3g, _4l, _4g, _6g
    }

    /// <summary>
    /// Klawisz akcji; bajt 0 w obrazie EEPROM oznacza pusty slot, więc klawisze liczą się od 1
    /// </summary>
    public enum WybranyKlawiszEnum : byte
    {
        _1 = 1, _2, _3, _4, _5, _6
    }

    public enum TypPilotaEnum : byte
    {
        ID, Serwisowy, BlokujacyKalendarz, BlokujacyPilota
    }

    /// <summary>
    /// Bity 1-7 bajtu funkcji akcji pilota blokującego; GenerujDanePilota zawsze zapisuje 0
    /// </summary>
    public enum RodzajPodpisu : byte
    {
        Brak = 0
    }

    public enum KonfiguracjaPrzekaznika_TrybPracy
    {
        Monostabilny, Bistabilny
    }

    public enum KonfiguracjaPrzekaznika_TrybBistabilny
    {
        NO
    }

    public enum Kalendarz_RodzajPrzytrzymywaniaSygnalu
    {
        StalyStan, Impulsowy
    }

    public enum TransmitionWithPilotErrorCode
    {
        None, NoPilotDetected, DataTransmitionError, ProgrammerError, Unknown, NotYourNIP, DifferentRemoteModel, PilotNieMaPodpisu
    }

    public enum PoszukiwaczUrzadzenErrorCode
    {
        None, ProgrammerError, Unknown
    }

    /// <summary>
    /// Komendy bootloadera pilota: [komenda][adres][0][dane]
    /// </summary>
    public enum BootloaderCommand : byte
    {
        COMMAND_READ_ID = 0x01,
        COMMAND_ERASE = 0x02,
        COMMAND_WRITE_FLASH = 0x03,
        COMMAND_WRITE_CONFIG = 0x04,
        COMMAND_WRITE_EEPROM = 0x05,
        COMMAND_ACCEPT_EEPROM = 0x06,
        COMMAND_Read_EEPROM = 0x07,
    }
}
