/*
 * Builds one button action, an AkcjaPrzycisku, that blocks or unblocks either a single chosen site
 * and gate or all of them at once. The user picks a site from ListaObiektow and a gate from that
 * site's Wjazdy, and each list can be narrowed by search text. The site, gate and BlokujWszystkie
 * setters recompute Selected_CanSubmitValue. Confirming passes the built action as the sender of
 * ResultEventHandler, and cancelling passes null. Both commands then set CloseWindow. The second
 * constructor preloads a site, gate, key and function over the defaults set by the first.
 */
using Prism.Commands;
using Prism.Mvvm;
using VallaDor.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace VallaDor.ViewModels
{
    public class DodajAkcje_BlokujacyKalendarzViewModel : BindableBase
    {
        /// <summary>
        /// The result travels as the sender argument: an AkcjaPrzycisku on confirm and null on
        /// cancel, while the EventArgs carries nothing.
        /// </summary>
        public event EventHandler ResultEventHandler;

        public bool _CloseWindow;
        /// <summary>
        /// Only the two command handlers set this, and always to true after raising the result;
        /// nothing here resets it.
        /// </summary>
        public bool CloseWindow            {            get { return _CloseWindow; }            set { SetProperty(ref _CloseWindow, value); }        }

        private int _FunkcjaSelectedIndex;
        /// <summary>
        /// Index 0 means block and any other index means unblock, as tested by
        /// Funkcja_Blokuj_nOdblokuj in Selected_OnSubmit.
        /// </summary>
        public int FunkcjaSelectedIndex         {            get { return _FunkcjaSelectedIndex; }            set { SetProperty(ref _FunkcjaSelectedIndex, value); }        }

        private ObservableCollection<Obiekt> _ListaObiektow;
        public ObservableCollection<Obiekt> ListaObiektow        {            get { return _ListaObiektow; }            set { SetProperty(ref _ListaObiektow, value); }        }

        private Obiekt _ListaObiektowSelectedItem;
        public Obiekt ListaObiektowSelectedItem        {            get { return _ListaObiektowSelectedItem; }            set { SetProperty(ref _ListaObiektowSelectedItem, value); Selected_CanSubmitValue_Update(); }        }

        private Wjazd _ListaObiektowWjazdySelectedItem;
        public Wjazd ListaObiektowWjazdySelectedItem        {            get { return _ListaObiektowWjazdySelectedItem; }            set { SetProperty(ref _ListaObiektowWjazdySelectedItem, value); Selected_CanSubmitValue_Update(); }        }

        private WybranyKlawiszEnum _WybranyKlawisz;
        public WybranyKlawiszEnum WybranyKlawisz        {            get { return _WybranyKlawisz; }            set { SetProperty(ref _WybranyKlawisz, value); }        }

        private PilotKlawiszeEnum _WybranyPilotKlawisze;
        public PilotKlawiszeEnum WybranyPilotKlawisze        {            get { return _WybranyPilotKlawisze; }            set { SetProperty(ref _WybranyPilotKlawisze, value); }        }

        private string _ListaObiektowPatternStringSearch;
        /// <summary>
        /// After Obiekt.UpdateSearchCriteria marks the sites, a selected site that no longer
        /// matches is deselected, and its setter then recomputes Selected_CanSubmitValue.
        /// </summary>
        public string ListaObiektowPatternStringSearch        {            get { return _ListaObiektowPatternStringSearch; }
            set { SetProperty(ref _ListaObiektowPatternStringSearch, value);
                Obiekt.UpdateSearchCriteria(ListaObiektow, value);
                if(ListaObiektowSelectedItem != null)
                {
                    if (ListaObiektowSelectedItem.IsMachingTheSearchCriteria == false) ListaObiektowSelectedItem = null;  
                }
            }
        }


        private string _ListaObiektowWjazdyPatternStringSearch;
        public string ListaObiektowWjazdyPatternStringSearch        {            get { return _ListaObiektowWjazdyPatternStringSearch; }
            set { SetProperty(ref _ListaObiektowWjazdyPatternStringSearch, value);
                // Gates are filtered only while a site is selected; with no site selected, the
                // text is just stored.
                if (ListaObiektowSelectedItem != null)
                {
                    Wjazd.UpdateSearchCriteria(ListaObiektowSelectedItem.Wjazdy, value);
                    if (ListaObiektowWjazdySelectedItem != null)
                    {
                        if(ListaObiektowWjazdySelectedItem.IsMachingTheSearchCriteria == false) ListaObiektowWjazdySelectedItem = null;
                    }
                    // nameof keeps only the last identifier, so the notification is raised for the
                    // name "Wjazdy" on this view model.
                    this.RaisePropertyChanged(nameof(this.ListaObiektowSelectedItem.Wjazdy));
                }
            }
        }

        private bool _BlokujWszystkie = false;
        public bool BlokujWszystkie
        {
            get { return _BlokujWszystkie; }
            set { 
                SetProperty(ref _BlokujWszystkie, value);
                // Keeps BlokujWszystkie_Negacja equal to the inverse; the fields start as false
                // and true, so they agree from the start.
                BlokujWszystkie_Negacja =  !_BlokujWszystkie;
                Selected_CanSubmitValue_Update();
            }
        }

        private bool _BlokujWszystkie_Negacja = true;
        public bool BlokujWszystkie_Negacja
        {
            get { return _BlokujWszystkie_Negacja; }
            set { SetProperty(ref _BlokujWszystkie_Negacja, value); }
        }

        private bool _Selected_CanSubmitValue;
        public bool Selected_CanSubmitValue        {            get { return _Selected_CanSubmitValue; }            set { SetProperty(ref _Selected_CanSubmitValue, value); }        }

        private void Selected_CanSubmitValue_Update()
        {
            // Example: a site is chosen, the gate is null and BlokujWszystkie is false, so the
            // result is false; with BlokujWszystkie true the result is true, since blocking all
            // needs no selection.
            if ((ListaObiektowWjazdySelectedItem == null || ListaObiektowSelectedItem == null) && (!BlokujWszystkie))
            {
                Selected_CanSubmitValue = false;
            }
            else
            {
                Selected_CanSubmitValue = true; 
            }
        }

        public ICommand SelectedCommand { get; private set; }
        /// <summary>
        /// Always enabled, so the real gating is Selected_CanSubmitValue and the guard in
        /// Selected_OnSubmit.
        /// </summary>
        public bool Selected_CanSubmit(object arg) { return true; }
        public void Selected_OnSubmit(object arg)
        {
            // Same rule as Selected_CanSubmitValue_Update, so an invoke without a full selection
            // raises no event and leaves CloseWindow unchanged.
            if ((ListaObiektowWjazdySelectedItem == null || ListaObiektowSelectedItem == null) && (!BlokujWszystkie))
            {
                return;
            }

            AkcjaPrzycisku zwracana;
            if (BlokujWszystkie)
            {
                // Blocking all is encoded as a new site and a new gate, each with Numer 0, and any
                // current selection is ignored.
                zwracana = new AkcjaPrzycisku
                {
                    Klawisz = WybranyKlawisz,
                    Obiekt = new Obiekt {Numer = 0 },
                    Wjazd = new Wjazd { Numer = 0 },
                    Podpis = new Podpis(),
                    Funkcja_Blokuj_nOdblokuj = (FunkcjaSelectedIndex == 0),
                };
            }
            else
            {
                // The selected instances themselves go into the action, not copies made here.
                zwracana = new AkcjaPrzycisku
                {
                    Klawisz = WybranyKlawisz,
                    Obiekt = ListaObiektowSelectedItem,
                    Wjazd = ListaObiektowWjazdySelectedItem,
                    Podpis = new Podpis(),
                    Funkcja_Blokuj_nOdblokuj = (FunkcjaSelectedIndex == 0),
                };
            }
            // The event is raised before CloseWindow is set, so the handler sees the result while
            // the view model is still open.
            ResultEventHandler?.Invoke(zwracana, new EventArgs());
            CloseWindow = true;
        }

        public ICommand CanceledCommand { get; private set; }
        public bool Canceled_CanSubmit(object arg) { return true; }
        public void Canceled_OnSubmit(object arg)
        {
            ResultEventHandler?.Invoke(null, new EventArgs());
            CloseWindow = true;
        }

        public DodajAkcje_BlokujacyKalendarzViewModel(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze)
        {
            ResultEventHandler = eventHandler;
            ListaObiektow = lista;
            // Defaults are key _1 and function index 0, meaning block.
            WybranyKlawisz = WybranyKlawiszEnum._1;
            WybranyPilotKlawisze = wybranyPilotKlawisze;
            FunkcjaSelectedIndex = 0;
            SelectedCommand = new DelegateCommand<object>(Selected_OnSubmit, Selected_CanSubmit);
            CanceledCommand = new DelegateCommand<object>(Canceled_OnSubmit, Canceled_CanSubmit);
        }

        public DodajAkcje_BlokujacyKalendarzViewModel(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze, Obiekt obiekt, Wjazd wjazd, WybranyKlawiszEnum klawisz, bool blokuj) : this(eventHandler, lista, wybranyPilotKlawisze)
        {
            // The gate is assigned before the site; the site, gate and BlokujWszystkie setters all
            // recompute Selected_CanSubmitValue.
            ListaObiektowWjazdySelectedItem = wjazd;
            ListaObiektowSelectedItem = obiekt;
            WybranyKlawisz = klawisz;
            // blokuj true maps to index 0 (block) and false maps to 1 (unblock); BlokujWszystkie
            // is not set here, so it stays false.
            FunkcjaSelectedIndex = blokuj ? 0:1;
        }
    }
}
