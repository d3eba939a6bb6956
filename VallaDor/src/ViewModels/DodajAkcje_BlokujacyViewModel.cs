/*
 * A dialog view model that builds an AkcjaPrzycisku, a key action that either blocks or unblocks,
 * for a chosen Obiekt and Wjazd, or for all of them when BlokujWszystkie is set. Text filters mark
 * matching items in ListaObiektow or in the selected Obiekt's Wjazdy. They drop a selection that
 * no longer matches. Every change to either selection or to BlokujWszystkie recomputes
 * Selected_CanSubmitValue. Confirming passes the built action as the sender of ResultEventHandler.
 * Cancelling passes a null sender.
 */
using Prism.Commands;
using Prism.Mvvm;
using VallaDor.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VallaDor;

namespace VallaDor.ViewModels
{
    public class DodajAkcje_BlokujacyViewModel : BindableBase
    {
        public event EventHandler ResultEventHandler;

        private bool _CloseWindow = false;
        public bool CloseWindow { get { return _CloseWindow; } set { SetProperty(ref _CloseWindow, value); } }

        private Podpis _Podpis = new Podpis();
        public Podpis Podpis { get { return _Podpis; } set { SetProperty(ref _Podpis, value); } }

        private int _FunkcjaSelectedIndex;
        public int FunkcjaSelectedIndex { get { return _FunkcjaSelectedIndex; } set { SetProperty(ref _FunkcjaSelectedIndex, value); } }

        private ObservableCollection<Obiekt> _ListaObiektow;
        public ObservableCollection<Obiekt> ListaObiektow { get { return _ListaObiektow; } set { SetProperty(ref _ListaObiektow, value); } }

        private Obiekt _ListaObiektowSelectedItem;
        /// <summary>
        /// Changing the selected Obiekt or Wjazd immediately recomputes whether submission is
        /// possible.
        /// </summary>
        public Obiekt ListaObiektowSelectedItem { get { return _ListaObiektowSelectedItem; } set { SetProperty(ref _ListaObiektowSelectedItem, value); Selected_CanSubmitValue_Update(); } }

        private Wjazd _ListaObiektowWjazdySelectedItem;
        public Wjazd ListaObiektowWjazdySelectedItem { get { return _ListaObiektowWjazdySelectedItem; } set { SetProperty(ref _ListaObiektowWjazdySelectedItem, value); Selected_CanSubmitValue_Update(); } }

        private WybranyKlawiszEnum _WybranyKlawisz;
        public WybranyKlawiszEnum WybranyKlawisz { get { return _WybranyKlawisz; } set { SetProperty(ref _WybranyKlawisz, value); } }

        private PilotKlawiszeEnum _WybranyPilotKlawisze;
        public PilotKlawiszeEnum WybranyPilotKlawisze { get { return _WybranyPilotKlawisze; } set { SetProperty(ref _WybranyPilotKlawisze, value); } }

        private string _ListaObiektowPatternStringSearch;

        /// <summary>
        /// Refreshes the match flags on every Obiekt, then clears the selection if it no longer
        /// matches. Clearing it also recomputes Selected_CanSubmitValue.
        /// </summary>
        public string ListaObiektowPatternStringSearch { get { return _ListaObiektowPatternStringSearch; } set { SetProperty(ref _ListaObiektowPatternStringSearch, value); Obiekt.UpdateSearchCriteria(ListaObiektow, value); if (ListaObiektowSelectedItem != null) { if (ListaObiektowSelectedItem.IsMachingTheSearchCriteria == false) ListaObiektowSelectedItem = null; } } }

        private string _ListaObiektowWjazdyPatternStringSearch;
        /// <summary>
        /// Filtering happens only while an Obiekt is selected; otherwise the pattern is stored and
        /// nothing is filtered. The "Wjazdy" notification is raised after the flags change.
        /// </summary>
        public string ListaObiektowWjazdyPatternStringSearch { get { return _ListaObiektowWjazdyPatternStringSearch; } set { SetProperty(ref _ListaObiektowWjazdyPatternStringSearch, value); if (ListaObiektowSelectedItem != null) { Wjazd.UpdateSearchCriteria(ListaObiektowSelectedItem.Wjazdy, value); if(ListaObiektowWjazdySelectedItem != null) { if (ListaObiektowWjazdySelectedItem.IsMachingTheSearchCriteria == false) ListaObiektowWjazdySelectedItem = null; } RaisePropertyChanged("Wjazdy"); } } }

        private bool _BlokujWszystkie = false;
        /// <summary>
        /// Also keeps BlokujWszystkie_Negacja as the inverse and re-evaluates submission, because
        /// blocking all makes the selections optional.
        /// </summary>
        public bool BlokujWszystkie { get { return _BlokujWszystkie; } set { SetProperty(ref _BlokujWszystkie, value); BlokujWszystkie_Negacja = !_BlokujWszystkie; Selected_CanSubmitValue_Update(); } }

        private bool _BlokujWszystkie_Negacja = true;
        public bool BlokujWszystkie_Negacja { get { return _BlokujWszystkie_Negacja; } set { SetProperty(ref _BlokujWszystkie_Negacja, value); } }

        private bool _Selected_CanSubmitValue = false;
        public bool Selected_CanSubmitValue { get { return _Selected_CanSubmitValue; } set { SetProperty(ref _Selected_CanSubmitValue, value); } }
        /// <summary>
        /// Submission is possible when both an Obiekt and a Wjazd are selected, or when
        /// BlokujWszystkie is true. For example, with only an Obiekt selected it is false unless
        /// BlokujWszystkie is set.
        /// </summary>
        private void Selected_CanSubmitValue_Update()
        {
            if (((ListaObiektowWjazdySelectedItem == null) || (ListaObiektowSelectedItem == null)) && (BlokujWszystkie == false))
            {
                Selected_CanSubmitValue = false;
            }
            else
                Selected_CanSubmitValue = true;
        }

        public ICommand SelectedCommand { get; private set; }
        public bool Selected_CanSubmit(object arg)
        {
            return true;
        }
        public void Selected_OnSubmit(object arg)
        {
            // The same rule is repeated here because Selected_CanSubmit always returns true, so
            // the command itself never blocks execution.
            if (((ListaObiektowWjazdySelectedItem == null) || (ListaObiektowSelectedItem == null)) && (BlokujWszystkie == false)) return;

            // Looks at the first 15 entries of Podpis.Bytes and returns without a result when
            // their largest value is negative.
            int maxValue = this.Podpis.Bytes.Take(15).Max();
            bool byteOK = maxValue >= 0;
            if (byteOK == false) return;

            AkcjaPrzycisku result;
            if (BlokujWszystkie == true)
            {
                // When blocking all, the action holds newly created Obiekt and Wjazd objects with
                // Numer 0 instead of the list selections. Index 0 of FunkcjaSelectedIndex means
                // block; any other index means unblock.
                result = new AkcjaPrzycisku() { Klawisz = this.WybranyKlawisz, Obiekt = new Obiekt() { Numer = 0 }, Wjazd = new Wjazd() { Numer = 0 }, Podpis = this.Podpis, Funkcja_Blokuj_nOdblokuj = FunkcjaSelectedIndex == 0 };
            }
            else
            {
                result = new AkcjaPrzycisku() { Klawisz = this.WybranyKlawisz, Obiekt = ListaObiektowSelectedItem, Wjazd = ListaObiektowWjazdySelectedItem, Podpis = this.Podpis, Funkcja_Blokuj_nOdblokuj = FunkcjaSelectedIndex == 0 };
            }
            // The result travels as the sender, not in the event args, so the handler must read
            // the action from the sender.
            ResultEventHandler?.Invoke(result, new EventArgs());
            this.CloseWindow = true;
        }

        public ICommand CanceledCommand { get; private set; }
        public bool Canceled_CanSubmit(object arg)
        {
            return true;
        }
        public void Canceled_OnSubmit(object arg)
        {
            // A null sender tells the handler that the dialog was cancelled.
            ResultEventHandler?.Invoke(null, new EventArgs());
            this.CloseWindow = true;
        }

        /// <summary>
        /// Starts with key _1 and the block function selected; the commands are created once here.
        /// </summary>
        public DodajAkcje_BlokujacyViewModel(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze)
        {
            ResultEventHandler = eventHandler;

            ListaObiektow = lista;
            WybranyKlawisz = WybranyKlawiszEnum._1;
            WybranyPilotKlawisze = wybranyPilotKlawisze;
            FunkcjaSelectedIndex = 0;

            SelectedCommand = new DelegateCommand<object>(Selected_OnSubmit, Selected_CanSubmit);

            CanceledCommand = new DelegateCommand<object>(Canceled_OnSubmit, Canceled_CanSubmit);
        }

        /// <summary>
        /// Edit constructor: runs the basic setup first, then preloads an existing action. Each
        /// selection setter recomputes Selected_CanSubmitValue, so after both assignments it
        /// reflects the given obiekt and wjazd. The given podpis replaces the default instance.
        /// </summary>
        public DodajAkcje_BlokujacyViewModel(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze, Obiekt obiekt, Wjazd wjazd, WybranyKlawiszEnum klawisz, bool blokuj, Podpis podpis) : this(eventHandler, lista, wybranyPilotKlawisze)
        {
            this.ListaObiektowWjazdySelectedItem = wjazd;
            this.ListaObiektowSelectedItem = obiekt;
            this.WybranyKlawisz = klawisz;
            this.Podpis = podpis;

            // Maps blokuj back to the index convention used when building the result: true gives
            // 0, false gives 1.
            if (blokuj == true) {  FunkcjaSelectedIndex = 0; }
            else { FunkcjaSelectedIndex = 1; }
        }
    }
}
