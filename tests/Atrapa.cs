using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UrzadzenieHID;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testy
{
    /// <summary>
    /// Uruchamia atrapę urządzeń (stubs/urzadzenie/atrapa) w /tmp/hidstub z kopią danych testowych i łączy się z puszką.
    /// Testy trzeba uruchomić z LD_LIBRARY_PATH wskazującym stubs/urzadzenie (atrapa libudev.so.1).
    /// </summary>
    public class Atrapa : IDisposable
    {
        public const string Katalog = "/tmp/hidstub";
        public static readonly string PlikDanych = Path.Combine(Path.GetTempPath(), "urzadzenia_testowe.txt");
        public static readonly string Repozytorium = ZnajdzRepozytorium();
        private Process demon;
        private readonly StringBuilder wyjscie = new StringBuilder();

        public HumanInterfaceDevice Puszka { get; private set; }

        public Atrapa()
        {
            Directory.CreateDirectory(Katalog);
            File.Copy(Path.Combine(Repozytorium, "tests/urzadzenia_testowe.txt"), PlikDanych, true);
            Uruchom();
            Puszka = new HumanInterfaceDevice(0x04D8, 0x55AB);
            Assert.True(Puszka.Connect(), "brak puszki atrapy");
        }

        private void Uruchom()
        {
            demon = Process.Start(new ProcessStartInfo(Path.Combine(Repozytorium, "stubs/urzadzenie/atrapa"), Katalog + " " + PlikDanych)
            { UseShellExecute = false, RedirectStandardOutput = true });
            demon.OutputDataReceived += (s, e) => { lock (wyjscie) wyjscie.AppendLine(e.Data); };
            demon.BeginOutputReadLine();
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(Katalog, "devices")); i++)
                Thread.Sleep(100);
        }

        /// <summary>
        /// Jak odłączenie i ponowne podłączenie urządzeń: kończy atrapę (SIGTERM, atrapa odmontowuje węzły) i uruchamia ją
        /// znowu; otwarte węzły tracą połączenie, a puszka testów łączy się ponownie
        /// </summary>
        public void Restartuj()
        {
            Process.Start("kill", demon.Id.ToString()).WaitForExit();
            demon.WaitForExit();
            Uruchom();
            Assert.True(Puszka.ReConnect(), "brak puszki atrapy po restarcie");
        }

        public string Wyjscie { get { lock (wyjscie) return wyjscie.ToString(); } }

        /// <summary>
        /// Kładzie na programatorze pilota 27 MHz o podanym ID ("-": żadnego), jak użytkownik w pliku danych
        /// </summary>
        public void PolozNaProgramatorze(string id)
        {
            File.WriteAllLines(PlikDanych, File.ReadAllLines(PlikDanych).Select(l => l.StartsWith("programator ") ? "programator " + id : l));
        }

        public void Dispose()
        {
            Puszka.Dispose();
            demon.Kill();
            demon.WaitForExit();
        }

        private static string ZnajdzRepozytorium()
        {
            string katalog = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(katalog, "Radio.slnx")))
                katalog = Path.GetDirectoryName(katalog);
            return katalog;
        }
    }

    [CollectionDefinition("Atrapa")]
    public class KolekcjaAtrapy : ICollectionFixture<Atrapa> { }
}
