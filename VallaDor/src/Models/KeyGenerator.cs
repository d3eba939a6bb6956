using System;

namespace VallaDor.Models
{
    public static class KeyGenerator
    {
        ///<summary>
        /// Wygenerowanie klucza NIP indywidualnego na podstawie numeru seryjnego i klucza producenta
        /// serial - Numer seryjny (4 bajty)
        /// ManufKey - Klucz producenta (8 bajtów)
        /// </summary>
        public static byte[] GenerateDeviceKey(byte[] serial, byte[] ManufKey)
        {
            byte[] DKeyBuf = new byte[8];
            byte[] DecryptBuf = new byte[8];

            Array.Copy(serial, DecryptBuf, 4);
            DecryptBuf[3] &= 0x0f;
            DecryptBuf[3] |= 0x60;

            KeeloqDecrypt(DecryptBuf, ManufKey);
            Array.Copy(DecryptBuf, 0, DKeyBuf, 4, 4);

            Array.Copy(serial, DecryptBuf, 4);
            DecryptBuf[3] &= 0x0f;
            DecryptBuf[3] |= 0x20;

            KeeloqDecrypt(DecryptBuf, ManufKey);
            Array.Copy(DecryptBuf, 0, DKeyBuf, 0, 4);

            return DKeyBuf;
        }

        //--------------------------------------------------------------------


        private static void KeeloqDecrypt(byte[] DecryptBuf, byte[] DKeyBuf)
        {
            byte i;// Licznik pętli
            byte j;// Chwilowy przechowalnik szyfru
            byte bitval; // Bit sumy par, NLF, wartość XXX ...
            byte keyby;// Chwilowy przechowalnik bajtu klucza szyfrowania
            sbyte key_counter; // Licznik przesunięć w prawo

            // Ustawienie licznika przesunięć w lewo na pierwszy bajt klucza
            key_counter = 1;


            for (i = 66; i > 0; i--) // Pętla operacji szyfrujących
            {
                keyby = DKeyBuf[key_counter--]; // Pobranie bajtu klucza
                if (key_counter < 0) key_counter += 8; // Zawinięcie w licznikiu przesunięcia

                for (j = 8; j > 0; j--) // Pętla sumowania par bitów i generowania bitu XXX ...
                {
                    // Sumowanie par bitów
                    if (TestBit(DecryptBuf[3], 6))
                        if (!TestBit(DecryptBuf[3], 1)) // 97
                            bitval = 0x3a; // 00111010 - Wartość wyniku funkcji NLF, dla 01
                        else
                            bitval = 0x5c; // 01011100 - Wartość wyniku funkcji NLF, dla 11
                    else
                    if (TestBit(DecryptBuf[3], 1)) // 98
                        bitval = 0x2e; // 00101110 - Wartość wyniku funkcji NLF, dla 01
                    else
                        bitval = 0x74; // 01110100 - Wartość wyniku funkcji NLF, dla 00

                    // XXX - dynamiczne zamienienie składowych wyniku funkcji NLF
                    if (TestBit(DecryptBuf[2], 3))
                        bitval = (byte)((bitval >> 4) | (bitval << 4)); // 100 - Zamiana składowych dla 11

                    if (TestBit(DecryptBuf[1], 0))
                        bitval <<= 2; // 10 - Przesunięcie (zamiana) składowych dla 01

                    if (TestBit(DecryptBuf[0], 0)) // 0
                        bitval <<= 1;  // 1 - Przesunięcie (zamiana) składowych - 00 jest bez zmian

                    // Wygenerowanie bitu XXX
                    bitval = (byte)(bitval ^ DecryptBuf[1] ^ DecryptBuf[3] ^ keyby);

                    // Przesunięcie rejestru szyfrującego w lewo i wprowadzenie obliczonego XXX
                    DecryptBuf[3] <<= 1; // 3
                    if (TestBit(DecryptBuf[2], 7)) DecryptBuf[3] |= 0x01;
                    DecryptBuf[2] = (byte)(DecryptBuf[2] << 1); // 2
                    if (TestBit(DecryptBuf[1], 7)) DecryptBuf[2] |= 0x01;
                    DecryptBuf[1] = (byte)(DecryptBuf[1] << 1); // 1
                    if (TestBit(DecryptBuf[0], 7)) DecryptBuf[1] |= 0x01;
                    DecryptBuf[0] = (byte)(DecryptBuf[0] << 1); // 0
                    if (TestBit(bitval, 7)) DecryptBuf[0] |= 0x01;

                    // Przesunięcie klucza szyfrowania w lewo
                    keyby <<= 1;
                }
            }
        }

        private static bool TestBit(byte value, byte index)
        {
            if (((value >> index) & 0x01) == 1)
                return true;
            return false;
        }

    }
}
