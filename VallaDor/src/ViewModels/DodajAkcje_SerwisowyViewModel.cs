/*
 * Collects a service button action, made of a key and an entry number typed as text. The
 * NumerWjazdu setter reduces any input to digits and clamps it to 1–255, or stores an empty
 * string. Confirming rejects an empty number. Otherwise it builds an AkcjaPrzycisku with object
 * number 0 and the parsed byte, and passes it as the sender of ResultEventHandler. Cancelling
 * passes null. Both paths then set CloseWindow.
 */
using Prism.Commands;
using Prism.Mvvm;
using VallaDor.Models;
using System;
using System.Linq;

namespace VallaDor.ViewModels
{
	public class DodajAkcje_SerwisowyViewModel : BindableBase
	{
		public event EventHandler ResultEventHandler;
		public bool _CloseWindow;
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

		private string _NumerWjazdu;
		public string NumerWjazdu
		{
			get
			{
				return _NumerWjazdu;
			}
			set
			{
				// Drops every non-digit before parsing, so "a3b00" becomes "300".
				value = new string(value.Where(c => char.IsDigit(c)).ToArray());

				if (value == null || value == String.Empty)
				{
					SetProperty(ref _NumerWjazdu, String.Empty);
				}
				else
				{
					try
					{
						// A digit string too long for Int32, such as "99999999999", throws here
						// and falls to the catch, leaving the field empty.
						Int32 result = Int32.Parse(value);
						// Clamping to 1..255 keeps the stored text within byte range, so
						// Byte.Parse in Selected_OnSubmit does not fail; "300" gives "255", "0"
						// gives "1" and "007" gives "7".
						if (result > 255)
							result = 255;
						if (result == 0)
							result = 1;
						SetProperty(ref _NumerWjazdu, result.ToString());
					}
					catch
					{
						SetProperty(ref _NumerWjazdu, String.Empty);
					}
				}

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


		#region Selected

		public System.Windows.Input.ICommand SelectedCommand { get; private set; }


		public bool Selected_CanSubmit(object arg)
		{
			return true;
		}

		public void Selected_OnSubmit(object arg)
		{
			// An empty number returns without raising the event or closing the window.
			if (NumerWjazdu == null || _NumerWjazdu == String.Empty)
				return;

			var klawisz = new AkcjaPrzycisku()
			{
				Klawisz = WybranyKlawisz,
				Obiekt = new Obiekt() { Numer = 0 },
				Wjazd = new Wjazd() { Numer = Byte.Parse(NumerWjazdu) },
				Podpis = new Podpis()
			};
			ResultEventHandler?.Invoke(klawisz, new EventArgs());
			CloseWindow = true;
		}
		#endregion

		#region Canceled

		public System.Windows.Input.ICommand CanceledCommand { get; private set; }
		public bool Canceled_CanSubmit(object arg)
		{
			return true;
		}
		public void Canceled_OnSubmit(object arg)
		{
			ResultEventHandler?.Invoke(null, new EventArgs());
			CloseWindow = true;
		}
		#endregion

		public DodajAkcje_SerwisowyViewModel(EventHandler eventHandler, PilotKlawiszeEnum wybranyPilotKlawisze)
		{

			ResultEventHandler = eventHandler;
			WybranyKlawisz = WybranyKlawiszEnum._1;
			WybranyPilotKlawisze = wybranyPilotKlawisze;
			// Goes through the setter, so the dialog starts with entry number "1".
			NumerWjazdu = "1";
			SelectedCommand = new DelegateCommand<object>(Selected_OnSubmit, Selected_CanSubmit);
			CanceledCommand = new DelegateCommand<object>(Canceled_OnSubmit, Canceled_CanSubmit);
		}

		/// <summary>
		/// Edycja akcji przycisku
		/// </summary>
		public DodajAkcje_SerwisowyViewModel(EventHandler eventHandler, PilotKlawiszeEnum wybranyPilotKlawisze, Int32 numerWjazdu, WybranyKlawiszEnum klawisz) : this(eventHandler, wybranyPilotKlawisze)
		{
			WybranyKlawisz = klawisz;
			// The number passes through the same setter, so -5 becomes "5" and 1000 becomes "255".
			NumerWjazdu = numerWjazdu.ToString();
		}
	}
}
