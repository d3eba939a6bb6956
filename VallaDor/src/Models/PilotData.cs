using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace VallaDor.Models
{
    /// <summary>
    /// Zaprogramowany pilot w archiwum pilotów
    /// </summary>
    public class PilotData
    {
        public byte[] serial { get; set; }
        public DateTime serialDate { get; set; }
        public TypPilotaEnum typPilotaEnum { get; set; }
        [JsonIgnore]
        public string typPilotaEnum_View { get { return typPilotaEnum.ToString(); } }
        public Podpis podpis { get; set; }
        public string opis { get; set; }
        public DateTime? dataWaznosci { get; set; }
        public string obiekty_View { get; set; }
    }

    /// <summary>
    /// Archiwum pilotów w pliku JSON obok programu; zapisywane po każdej zmianie listy
    /// </summary>
    public class PilotDataFile
    {
        private static readonly string Plik = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Piloty.json");

        public ObservableCollection<PilotData> Piloty { get; private set; }

        public PilotDataFile()
        {
            Piloty = File.Exists(Plik) ? JsonConvert.DeserializeObject<ObservableCollection<PilotData>>(File.ReadAllText(Plik)) : new ObservableCollection<PilotData>();
            Piloty.CollectionChanged += (s, e) => Zapisz();
        }

        /// <summary>
        /// Nowa data ważności pilota o podanym numerze seryjnym (null: bez daty ważności)
        /// </summary>
        public void UpdateRemote(byte[] serial, DateTime? dataWaznosci)
        {
            foreach (var pilot in Piloty.Where(p => p.serial != null && p.serial.SequenceEqual(serial)))
                pilot.dataWaznosci = dataWaznosci;
            Zapisz();
        }

        private void Zapisz()
        {
            File.WriteAllText(Plik, JsonConvert.SerializeObject(Piloty, Formatting.Indented));
        }
    }
}
