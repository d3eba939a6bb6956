using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace VallaDor.Models
{
    /// <summary>
    /// Wpis historii operacji na pilotach
    /// </summary>
    public class LogData
    {
        public DateTime dateTime { get; set; }
        /// <summary>
        /// Rebuilt on load with the current culture's "g" pattern, so the same entry can show
        /// differently on another machine.
        /// </summary>
        [JsonIgnore]
        public string dateTime_View { get { return dateTime.ToString("g"); } }
        public string logType_View { get; set; }
        public string typPilotaEnum_View { get; set; }
        public string podpis_View { get; set; }
        public string obiekty_View { get; set; }
        public string expirationDate_View { get; set; }
        [JsonIgnore]
        public bool IsMachingTheSearchCriteria { get; set; } = true;
    }

    /// <summary>
    /// Historia w pliku JSON obok programu; zapisywana po każdym nowym wpisie
    /// </summary>
    public class LogDataFile
    {
        private static readonly string Plik = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Historia.json");

        public ObservableCollection<LogData> Logi { get; private set; }

        public LogDataFile()
        {
            // A missing file starts an empty history. A file that is not valid JSON makes the
            // constructor throw.
            Logi = File.Exists(Plik) ? JsonConvert.DeserializeObject<ObservableCollection<LogData>>(File.ReadAllText(Plik)) : new ObservableCollection<LogData>();
            // Attached after loading, so loading writes nothing. Each change rewrites the whole
            // file at once, so an IO error is thrown from the call that changed Logi.
            Logi.CollectionChanged += (s, e) => File.WriteAllText(Plik, JsonConvert.SerializeObject(Logi, Formatting.Indented));
        }

        /// <summary>
        /// Wpis o nowej dacie ważności pilota; obiekty pilota bierze z archiwum pilotów
        /// </summary>
        public void NewExpirationDate(byte[] serial, TypPilotaEnum typPilota, Podpis podpis, DateTime dataWaznosci, List<PilotData> piloty)
        {
            // The first remote with this serial wins. No match leaves the objects field empty.
            PilotData pilot = piloty.FirstOrDefault(p => p.serial != null && p.serial.SequenceEqual(serial));
            Logi.Add(new LogData()
            {
                dateTime = DateTime.Now,
                logType_View = "Nowa data ważności",
                typPilotaEnum_View = typPilota.ToString(),
                podpis_View = podpis != null ? podpis.DisplayValue : string.Empty,
                obiekty_View = pilot != null ? pilot.obiekty_View : string.Empty,
                expirationDate_View = dataWaznosci.ToShortDateString(),
            });
        }
    }
}
