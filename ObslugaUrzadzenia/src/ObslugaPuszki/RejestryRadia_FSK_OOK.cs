namespace ObslugaPuszki
{
    /// <summary>
    /// Adresy rejestrów radia SX127x w trybie FSK/OOK
    /// </summary>
    public static class RejestryRadia_FSK_OOK
    {
        public const byte REG_OPMODE = 0x01;
        public const byte REG_BITRATEMSB = 0x02;
        public const byte REG_BITRATELSB = 0x03;
        public const byte REG_FDEVMSB = 0x04;
        public const byte REG_FDEVLSB = 0x05;
        public const byte REG_FRFMSB = 0x06;
        public const byte REG_FRFMID = 0x07;
        public const byte REG_FRFLSB = 0x08;
        public const byte REG_PACONFIG = 0x09;
        public const byte REG_PARAMP = 0x0A;
        public const byte REG_OCP = 0x0B;
        public const byte REG_LNA = 0x0C;
        public const byte REG_RXCONFIG = 0x0D;
        public const byte REG_RSSICONFIG = 0x0E;
        public const byte REG_RSSICOLLISION = 0x0F;
        public const byte REG_RSSITHRESH = 0x10;
        public const byte REG_RXBW = 0x12;
        public const byte REG_AFCBW = 0x13;
        public const byte REG_OOKPEAK = 0x14;
        public const byte REG_OOKFIX = 0x15;
        public const byte REG_OOKAVG = 0x16;
        public const byte REG_AFCFEI = 0x1A;
        public const byte REG_PREAMBLEDETECT = 0x1F;
        public const byte REG_RXTIMEOUT1 = 0x20;
        public const byte REG_RXTIMEOUT2 = 0x21;
        public const byte REG_RXDELAY = 0x23;
        public const byte REG_OSC = 0x24;
        public const byte REG_PREAMBLEMSB = 0x25;
        public const byte REG_PREAMBLELSB = 0x26;
        public const byte REG_SYNCCONFIG = 0x27;
        public const byte REG_SYNCVALUE1 = 0x28;
        public const byte REG_SYNCVALUE2 = 0x29;
        public const byte REG_SYNCVALUE3 = 0x2A;
        public const byte REG_SYNCVALUE4 = 0x2B;
        public const byte REG_SYNCVALUE5 = 0x2C;
        public const byte REG_SYNCVALUE6 = 0x2D;
        public const byte REG_SYNCVALUE7 = 0x2E;
        public const byte REG_SYNCVALUE8 = 0x2F;
        public const byte REG_PACKETCONFIG1 = 0x30;
        public const byte REG_PACKETCONFIG2 = 0x31;
        public const byte REG_PAYLOADLENGTH = 0x32;
        public const byte REG_NODEADRS = 0x33;
        public const byte REG_BROADCASTADRS = 0x34;
        public const byte REG_FIFOTHRESH = 0x35;
        public const byte REG_SEQCONFIG1 = 0x36;
        public const byte REG_SEQCONFIG2 = 0x37;
        public const byte REG_TIMERRESOL = 0x38;
        public const byte REG_TIMER1COEF = 0x39;
        public const byte REG_TIMER2COEF = 0x3A;
        public const byte REG_IMAGECAL = 0x3B;
        public const byte REG_LOWBAT = 0x3D;
        public const byte REG_DIOMAPPING1 = 0x40;
        public const byte REG_DIOMAPPING2 = 0x41;
        public const byte REG_PADAC = 0x4D;
    }
}
