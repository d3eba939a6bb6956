using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Testy
{
    [Collection("Atrapa")]
    public class PrzywolywaczTesty
    {
        private readonly Atrapa atrapa;

        public PrzywolywaczTesty(Atrapa atrapa)
        {
            this.atrapa = atrapa;
        }

        [Fact]
        public void Program_wypisuje_oba_nacisniecia_i_potwierdza_pierwsze_z_nowym_ID()
        {
            var wyjscie = new StringBuilder();
            // The atrapa is shared, so only output written after this point is searched.
            int poczatek = atrapa.Wyjscie.Length;
            var program = UruchomProgram(wyjscie);
            try
            {
                CzekajNa(() => atrapa.Wyjscie.Substring(poczatek).Contains("hidraw1: otwarty do czytania"));
                // printf turns each \n into a newline, giving two presses. The hex ID shows up as
                // decimal bytes: 0A0B0C0D as 10 11 12 13, and 11223344 as 17 34 51 68.
                Nacisnij("0A0B0C0D 127 1 2\\n11223344 5 0 3\\n");
                CzekajNa(() => Regex.Matches(Tekst(wyjscie), "Kanal odbiorczy").Count >= 2);
            }
            finally
            {
                // Killed even when a wait ran out, so the process never outlives the test.
                program.Kill();
                program.WaitForExit();
            }

            string tekst = Tekst(wyjscie);
            // The counter's start value is not fixed; the second press must read exactly one
            // higher.
            int licznik = int.Parse(Regex.Match(tekst, @"Licznik: (\d+)").Groups[1].Value);
            string[] oczekiwane =
            {
                "Komenda USB: 1", "Size: 10", "Licznik: " + licznik, "ID (0 1 2 3): 10 11 12 13", "Stan baterii: 1", "Klawisz: 127", "Kanal pilota: 1", "Kanal odbiorczy: 2",
                "Komenda USB: 1", "Size: 10", "Licznik: " + (licznik + 1), "ID (0 1 2 3): 17 34 51 68", "Stan baterii: 0", "Klawisz: 5", "Kanal pilota: 0", "Kanal odbiorczy: 3",
            };
            // Unrelated lines are dropped, but the expected ones must appear in exactly this order
            // and number.
            Assert.Equal(oczekiwane, tekst.Split('\n').Select(l => l.Trim()).Where(l => oczekiwane.Contains(l)).ToArray());

            var potwierdzenia = Regex.Matches(atrapa.Wyjscie.Substring(poczatek), @"przywolywacz: komenda (\d+) rozmiar (\d+) licznik \d+ bajty4-5 (..) (..) ID (\w{8}) bateria \d klawisz \d+ kanal (\d+)");
            // Exactly one confirmation is allowed: command 2, size 1, an ID other than the pressed
            // one, bytes 4-5 as that ID's last byte and FF, and channel 1.
            var p = Assert.Single(potwierdzenia.Cast<Match>()).Groups;
            Assert.Equal("2", p[1].Value);
            Assert.Equal("1", p[2].Value);
            Assert.NotEqual("0A0B0C0D", p[5].Value);
            Assert.Equal(p[5].Value.Substring(6), p[3].Value);
            Assert.Equal("FF", p[4].Value);
            Assert.Equal("1", p[6].Value);
        }

        [Fact]
        public void Program_laczy_sie_ponownie_gdy_polaczenie_z_odbiornikiem_zostalo_zerwane()
        {
            var wyjscie = new StringBuilder();
            int poczatek = atrapa.Wyjscie.Length;
            var program = UruchomProgram(wyjscie);
            try
            {
                CzekajNa(() => atrapa.Wyjscie.Substring(poczatek).Contains("hidraw1: otwarty do czytania"));
                atrapa.Restartuj();
                // Reset so the line logged before the restart cannot satisfy the next wait; the
                // program has to reopen hidraw1.
                poczatek = atrapa.Wyjscie.Length;
                CzekajNa(() => atrapa.Wyjscie.Substring(poczatek).Contains("hidraw1: otwarty do czytania"));
                Nacisnij("0A0B0C0D 5 0 1\\n");
                CzekajNa(() => Tekst(wyjscie).Contains("Klawisz: 5"));
            }
            finally
            {
                program.Kill();
                program.WaitForExit();
            }

            Assert.Contains("Klawisz: 5", Tekst(wyjscie));
        }

        private static Process UruchomProgram(StringBuilder wyjscie)
        {
            var program = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UrzadzenieHID.exe"))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Output arrives on another thread, hence the lock, which Tekst also takes.
            program.OutputDataReceived += (s, e) => { lock (wyjscie) wyjscie.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            return program;
        }

        /// <summary>
        /// Tak jak użytkownik: linie dopisane do pliku przyciski atrapy
        /// </summary>
        private static void Nacisnij(string linie)
        {
            // linie goes inside single quotes of a shell command, so it must not contain a single
            // quote.
            Process.Start("sh", "-c \"printf '" + linie + "' > " + Atrapa.Katalog + "/przyciski\"").WaitForExit();
        }

        private static void CzekajNa(Func<bool> warunek)
        {
            // Gives up after 200 × 100 ms = 20 s without failing; the assertions that follow
            // decide.
            for (int i = 0; i < 200 && !warunek(); i++)
                Thread.Sleep(100);
        }

        private static string Tekst(StringBuilder wyjscie)
        {
            lock (wyjscie) return wyjscie.ToString();
        }
    }
}
