/*
 * A dialog view model that sends a chosen expiry date to a remote over a TransmissionWithRemote
 * and reports the outcome in a coloured message. Submitting starts a new transmission and
 * subscribes PrzeslijDoPilota_AnswerHandler to its FinishedEventHandler. On success that handler
 * updates PilotDataFile and writes a log entry. On failure it maps the transmission's ErrorCode to
 * a red error text. Closing notifies the owner through ResultEventHandler and sets CloseWindow.
 */
using Prism.Commands;
using Prism.Mvvm;
using VallaDor.Models;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using VallaDor;

namespace VallaDor.ViewModels
{
    public class AktualizujDateWaznosciViewModel : BindableBase
    {
        public event EventHandler ResultEventHandler;

        public bool _CloseWindow = false;
        public bool CloseWindow { get { return _CloseWindow; } set { SetProperty(ref _CloseWindow, value); } }

        private DateTime _WybranaDataWaznosci;
        public DateTime WybranaDataWaznosci { get { return _WybranaDataWaznosci; } set { SetProperty(ref _WybranaDataWaznosci, value); } }

        private string _ErrorMessage;
        public string ErrorMessage { get { return _ErrorMessage; } set { SetProperty(ref _ErrorMessage, value); } }

        private Brush _ErrorMessageColor;
        public Brush ErrorMessageColor { get { return _ErrorMessageColor; } set { SetProperty(ref _ErrorMessageColor, value); } }

        public ICommand CloseCommand { get; private set; }
        /// <summary>
        /// Invokes the owner's handler with this view model as sender and null event args, then
        /// raises the CloseWindow change.
        /// </summary>
        public void Close_OnSubmit()
        {
            ResultEventHandler.Invoke(this, null);
            this.CloseWindow = true;
        }

        public ICommand PrzeslijDoPilotaCommand { get; private set; }
        public bool PrzeslijDoPilota_CanSubmit()
        {
            return true;
        }
        public void PrzeslijDoPilota_OnSubmit()
        {
            // Each submit builds a fresh transmission from the currently selected date and the NIP
            // given to the constructor; the field keeps only the latest one.
            this._TransmissionWithRemote = new TransmissionWithRemote(WybranaDataWaznosci, NIP_string, 1240, 21931);
            // Subscribing before StartSending ensures that a finish raised during sending still
            // reaches the handler.
            _TransmissionWithRemote.FinishedEventHandler += new EventHandler(this.PrzeslijDoPilota_AnswerHandler);
            _TransmissionWithRemote.StartSending();
        }

        private string NIP_string;
        private TransmissionWithRemote _TransmissionWithRemote;
        public void PrzeslijDoPilota_AnswerHandler(object sender, EventArgs e)
        {
            // The handler reads the results from the sender, which is the transmission that
            // finished.
            TransmissionWithRemote tx = (TransmissionWithRemote)sender;
            if (tx.OperacjaZakonczonaPomyslnie == true)
            {
                PilotDataFile pilotData = new PilotDataFile();
                // The remote's serial read during the transmission is stored with the new date
                // before logging. The log then receives the Piloty list as it stands after this
                // update.
                pilotData.UpdateRemote(tx.OdczytanySerialPilota, WybranaDataWaznosci);

                LogDataFile log = new LogDataFile();
                log.NewExpirationDate(tx.OdczytanySerialPilota, tx.OdczytanyTypPilota, tx.OdczytanyPodpisPilota, this.WybranaDataWaznosci, pilotData.Piloty.ToList());

                ErrorMessage = "Pomyślnie wysłano dane do pilota.";
                ErrorMessageColor = Brushes.GreenYellow;
            }
            else
            {
                // The colour is set before the switch. An ErrorCode not listed below turns the
                // brush red but leaves the previous message text unchanged.
                ErrorMessageColor = Brushes.Red;
                switch (tx.ErrorCode)
                {
                    case TransmitionWithPilotErrorCode.NoPilotDetected: ErrorMessage = "Nie wykryto pilota do odczytania. Spróbuj ponownie."; break;
                    case TransmitionWithPilotErrorCode.DataTransmitionError: ErrorMessage = "Wystąpił błąd podczas przesyłania danych. Spróbuj ponownie."; break;
                    case TransmitionWithPilotErrorCode.ProgrammerError: ErrorMessage = "Wystąpił problem z konfiguratorem. Spróbuj ponownie."; break;
                    case TransmitionWithPilotErrorCode.Unknown: ErrorMessage = "Wystąpił nieznany błąd. Spróbuj ponownie."; break;
                    case TransmitionWithPilotErrorCode.NotYourNIP: ErrorMessage = "Pilot jest zaprogramowany innym numerem NIP - nie można odczytać danych pilota."; break;
                }
            }
        }

        public AktualizujDateWaznosciViewModel(EventHandler eventHandler, string NIP)
        {
            NIP_string = NIP; 
            ResultEventHandler = eventHandler;
            PrzeslijDoPilotaCommand = new DelegateCommand(PrzeslijDoPilota_OnSubmit, PrzeslijDoPilota_CanSubmit);
            CloseCommand = new DelegateCommand(Close_OnSubmit, () => true);
            // Defaults the proposed expiry to six months after the current local time.
            WybranaDataWaznosci = DateTime.Now.AddMonths(6);
        }
    }
}
