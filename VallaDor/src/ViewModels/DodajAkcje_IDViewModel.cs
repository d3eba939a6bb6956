/*
 * Collects a button action from a window. The user picks an object from a searchable list, then
 * one of that object's entries (Wjazd), and a key. Confirming builds an AkcjaPrzycisku and passes
 * it as the sender of ResultEventHandler. Cancelling passes null as the sender. Both paths then
 * set CloseWindow. Each search pattern filters its list and drops the selection if it no longer
 * matches the pattern.
 */
using Prism.Commands;
using Prism.Mvvm;
using VallaDor.Models;
using System;
using System.Collections.ObjectModel;

namespace VallaDor.ViewModels
{
	public class DodajAkcje_IDViewModel : BindableBase
	{
		/// <summary>
		/// Receives the dialog result as the sender argument: the built AkcjaPrzycisku on confirm,
		/// null on cancel.
		/// </summary>
		public event EventHandler ResultEventHandler;
		public bool _CloseWindow;
		/// <summary>
		/// Set to true only after ResultEventHandler has been raised, on both confirm and cancel,
		/// so listeners of the change notification see the result before the close signal.
		/// </summary>
		public bool CloseWindow
		{
			get
			{
				return _CloseWindow;

			}
			set
			{
				SetProperty(ref _CloseWindow, value);
			}
		}

		ObservableCollection<Obiekt> _ListaObiektow;
		public ObservableCollection<Obiekt> ListaObiektow
		{
			get
			{
				return _ListaObiektow;

			}
			set
			{
				SetProperty(ref _ListaObiektow, value);
			}
		}

		Obiekt _ListaObiektowSelectedItem;
		public Obiekt ListaObiektowSelectedItem
		{
			get
			{
				return _ListaObiektowSelectedItem;

			}
			set
			{
				SetProperty(ref _ListaObiektowSelectedItem, value);
			}
		}

		Wjazd _ListaObiektowWjazdySelectedItem;
		public Wjazd ListaObiektowWjazdySelectedItem
		{
			get
			{
				return _ListaObiektowWjazdySelectedItem;

			}
			set
			{
				SetProperty(ref _ListaObiektowWjazdySelectedItem, value);
				// Keeps Selected_CanSubmitValue in step with whether an entry is chosen; clearing
				// the entry, including through filtering, resets it to false.
				Selected_CanSubmitValue = value != null;
			}
		}

		private WybranyKlawiszEnum _WybranyKlawisz;
		public WybranyKlawiszEnum WybranyKlawisz
		{
			get
			{
				return _WybranyKlawisz;
			}
			set
			{
				SetProperty(ref _WybranyKlawisz, value);
			}
		}

		private PilotKlawiszeEnum _WybranyPilotKlawisze;
		public PilotKlawiszeEnum WybranyPilotKlawisze
		{
			get
			{
				return _WybranyPilotKlawisze;
			}
			set
			{
				SetProperty(ref _WybranyPilotKlawisze, value);
			}
		}

		private string _ListaObiektowPatternStringSearch;
		public string ListaObiektowPatternStringSearch
		{
			get
			{
				return _ListaObiektowPatternStringSearch;
			}
			set
			{
				SetProperty(ref _ListaObiektowPatternStringSearch, value);
				// The whole object list is filtered first; then a selected object that no longer
				// matches is deselected, so a filtered-out object cannot stay selected.
				Obiekt.UpdateSearchCriteria(ListaObiektow, value);
				if (ListaObiektowSelectedItem != null)
				{
					if (!ListaObiektowSelectedItem.IsMachingTheSearchCriteria)
						ListaObiektowSelectedItem = null;
				}

			}
		}

		private string _ListaObiektowWjazdyPatternStringSearch;
		public string ListaObiektowWjazdyPatternStringSearch
		{
			get
			{
				return _ListaObiektowWjazdyPatternStringSearch;
			}
			set
			{
				SetProperty(ref _ListaObiektowWjazdyPatternStringSearch, value);
				// Entries are filtered only within the currently selected object's Wjazdy; with no
				// object selected, the pattern is just stored and nothing is filtered.
				if (ListaObiektowSelectedItem != null)
				{
					Wjazd.UpdateSearchCriteria(ListaObiektowSelectedItem.Wjazdy, value);
					if (ListaObiektowWjazdySelectedItem != null)
					{
						// Setting the entry to null here also turns Selected_CanSubmitValue off
						// through that property's setter.
						if (!ListaObiektowWjazdySelectedItem.IsMachingTheSearchCriteria)
							ListaObiektowWjazdySelectedItem = null;
					}

					RaisePropertyChanged("Wjazdy");
				}

			}
		}

		#region Global required variables

		private bool _Selected_CanSubmitValue;
		public bool Selected_CanSubmitValue
		{
			get
			{
				return _Selected_CanSubmitValue;
			}
			set
			{
				SetProperty(ref _Selected_CanSubmitValue, value);
			}
		}

		#endregion
		public System.Windows.Input.ICommand SelectedCommand { get; private set; }

		/// <summary>
		/// Returns true regardless of state, so the command stays enabled; a missing selection is
		/// rejected inside Selected_OnSubmit instead.
		/// </summary>
		public bool Selected_CanSubmit(object arg)
		{
			return true;
		}

		public void Selected_OnSubmit(object arg)
		{
			// Both an object and an entry must be chosen; otherwise nothing is raised and the
			// window is not closed.
			if (ListaObiektowWjazdySelectedItem == null || ListaObiektowSelectedItem == null)
				return;
			var klawisz = new AkcjaPrzycisku()
			{
				Klawisz = WybranyKlawisz,
				Obiekt = ListaObiektowSelectedItem,
				Wjazd = ListaObiektowWjazdySelectedItem,
				Podpis = new Podpis()
			};
			ResultEventHandler?.Invoke(klawisz, new EventArgs());
			CloseWindow = true;
		}



		#region Canceled

		public System.Windows.Input.ICommand CanceledCommand { get; private set; }

		public bool Canceled_CanSubmit(object arg)
		{
			return true;
		}

		public void Canceled_OnSubmit(object arg)
		{
			// A null sender tells the handler that nothing was chosen.
			ResultEventHandler?.Invoke(null, new EventArgs());
			CloseWindow = true;
		}
		#endregion

		public DodajAkcje_IDViewModel(EventHandler eventHandler, ObservableCollection<Obiekt> lista, PilotKlawiszeEnum wybranyPilotKlawisze)
		{

			ResultEventHandler = eventHandler;
			ListaObiektow = lista;
			// New actions default to key _1.
			WybranyKlawisz = WybranyKlawiszEnum._1;
			WybranyPilotKlawisze = wybranyPilotKlawisze;
			
			SelectedCommand = new DelegateCommand<object>(Selected_OnSubmit, Selected_CanSubmit);
			CanceledCommand = new DelegateCommand<object>(Canceled_OnSubmit, Canceled_CanSubmit);
		}

		/// <summary>
		/// Edycja akcji przycisku
		/// </summary>
		public DodajAkcje_IDViewModel(
			EventHandler eventHandler,
			ObservableCollection<Obiekt> lista,
			PilotKlawiszeEnum wybranyPilotKlawisze,
			Obiekt obiekt,
			Wjazd wjazd,
			WybranyKlawiszEnum klawisz) : this(eventHandler, lista, wybranyPilotKlawisze)
		{
			// Runs after the basic constructor, so these values overwrite its default key; a
			// non-null entry also sets Selected_CanSubmitValue to true.
			ListaObiektowWjazdySelectedItem = wjazd;
			ListaObiektowSelectedItem = obiekt;
			WybranyKlawisz = klawisz;
		}
	}
}
