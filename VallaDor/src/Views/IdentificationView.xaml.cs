/*
 * Walks the user through a halving search to find which of the listed non-virtual ID receivers
 * they want. A 100 ms dispatcher timer drives a state machine in ProcesIdentyfikacji, and the
 * buttons only set flags that the next tick consumes. Each poll runs Odpytywacz.Odpytaj on a new
 * worker thread, and the timer watches the poller's completion flag. Each round sounds the first
 * half of the candidates: Yes keeps that half and No keeps the rest, until at most one is left.
 * That last candidate is polled once more for confirmation, and the exit button hands it to the
 * caller's handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

using System.Threading;
using VallaDor.Models;

namespace VallaDor.Views
{
    /// <summary>
    /// Interaction logic for IdentificationView.xaml
    /// </summary>
    public partial class IdentificationView : Window
    {
        /// <summary>
        /// Ticks on the UI thread, so the state machine can update controls directly and read the
        /// button flags set by click handlers without locking; it is stopped in ExitButton_Click.
        /// </summary>
        private DispatcherTimer Timer_100ms;
        /// <summary>
        /// Each tick runs one branch for the current state, and a state set inside a branch is
        /// handled on the next tick, so a split and the poll it leads to take at least two ticks.
        /// </summary>
        private enum Stan
        {
            CzekamNaWyborUzytkownika = 1,   //Ustawiane po wywołaniu odpytania
            CzekamNaPotwierdzenieUzytkownikaPrzedOdpytaniem = 2,    //Okienko na start odpytania
            CzekajBoOdpytujeUrzadzenia = 3,  
            WywolajOdpytywanieUrzadzen = 4,
            PodzielNaPolowe = 5,
            OdpytywanieSkonczone = 6,
            UzytkownikTak = 7,
            UzytkownikNie = 8,
            UzytkownikPowtorz = 9
        }
        private Stan ObecnyStan;

        private bool flagaKonca = false;

        private object myLock = new object();

        /// <summary>
        /// Lock-guarded access to flagaKonca, so another thread can read or write it; the state
        /// machine itself watches the poller's flag of the same name instead.
        /// </summary>
        public bool flagaKoncaSafe
        {
            get
            {
                lock (myLock)
                {
                    return flagaKonca;
                }
            }
            set
            {
                lock (myLock)
                {
                    flagaKonca = value;
                }
            }
        }

        /// <summary>
        /// Set by the click handlers and cleared when a tick consumes them, so each click is acted
        /// on at most once.
        /// </summary>
        private bool przyciskTakZostalWcisniety = false;
        private bool przyciskNieZostalWcisniety = false;
        private bool przyciskPowtorzZostalWcisniety = false;

        /// <summary>
        /// True once the search has narrowed to one candidate or none; from then on the OK step
        /// polls wszystkie instead of polowa, and Yes or No end the search.
        /// </summary>
        public bool znalezionoJednoUrzadzenie = false;
        private List<Odbiornik> znalezioneUrzadzenia;
        /// <summary>
        /// Remaining candidates, starting as every non-virtual receiver passed in; each answered
        /// round shrinks it to one of its halves.
        /// </summary>
        private List<Odbiornik> wszystkie;
        /// <summary>
        /// First half of wszystkie, the receivers sounded in the current round.
        /// </summary>
        private List<Odbiornik> polowa;

        /// <summary>
        /// One poller instance is reused for every round; only its list and completion flag are set
        /// before each run.
        /// </summary>
        private Odpytywacz odpytacz = new Odpytywacz();

        Thread watekOdpytywacza;

        /// <summary>
        /// Handed to finishEventHandler as the sender; null unless the final stage was reached with
        /// a candidate left.
        /// </summary>
        public Odbiornik znalezioneUrzadzenie = null;

        private EventHandler finishEventHandler;

        /// <summary>
        /// Starts at the OK prompt, so the first OK click, which is the relabelled noButton, begins
        /// the search.
        /// </summary>
        public IdentificationView(EventHandler eventHandler, List<Odbiornik> znalezioneUrzadzenia)
        {
            InitializeComponent();
            finishEventHandler = eventHandler;
            MakeOKButton();
            this.znalezioneUrzadzenia = znalezioneUrzadzenia;

            wszystkie = new List<Odbiornik>();
            polowa = new List<Odbiornik>();

            foreach (Odbiornik odb in znalezioneUrzadzenia)
                if (!odb.Virtual)
                    wszystkie.Add(odb);

            descriptionLabel.Text = "Witaj w procedurze identyfikacji urządzenia!" + Environment.NewLine +
                "Za chwilę kilkukrotnie odpytamy znalezione odbiorniki ID i spytamy czy usłyszałeś buzer odbiornika, którym jesteś zainteresowany." + Environment.NewLine +
                "Zaczynamy?";
            ObecnyStan = Stan.CzekamNaPotwierdzenieUzytkownikaPrzedOdpytaniem;

            przyciskNieZostalWcisniety = false;
            znalezionoJednoUrzadzenie = false;

            Timer_100ms = new DispatcherTimer();
            Timer_100ms.Tick += ProcesIdentyfikacji;
            Timer_100ms.Interval = new TimeSpan(0, 0, 0, 0, 100);
            Timer_100ms.Start();
        }

        private void ProcesIdentyfikacji(object sender, EventArgs e)
        {
            // Runs one step per tick for the current state; a state set here is handled on the
            // next tick, 100 ms later.
            switch (ObecnyStan)
            {
                case (Stan.CzekamNaWyborUzytkownika):
                    // If several flags were set since the last tick, every set flag is cleared and
                    // the later checks win: Repeat over No over Yes.
                    if (przyciskTakZostalWcisniety)
                    {
                        przyciskTakZostalWcisniety = false;
                        ObecnyStan = Stan.UzytkownikTak;
                    }
                    if (przyciskNieZostalWcisniety)
                    {
                        przyciskNieZostalWcisniety = false;
                        ObecnyStan = Stan.UzytkownikNie;
                    }
                    if (przyciskPowtorzZostalWcisniety)
                    {
                        przyciskPowtorzZostalWcisniety = false;
                        ObecnyStan = Stan.UzytkownikPowtorz;
                    }
                    break;
                case (Stan.CzekamNaPotwierdzenieUzytkownikaPrzedOdpytaniem):
                    // Only the No flag is checked because in this state noButton is the visible OK
                    // button.
                    if (przyciskNieZostalWcisniety)
                    {
                        przyciskNieZostalWcisniety = false;
                        if (znalezionoJednoUrzadzenie)
                             ObecnyStan = Stan.WywolajOdpytywanieUrzadzen;
                        else
                             ObecnyStan = Stan.PodzielNaPolowe;
                    }
                    break;
                case (Stan.CzekajBoOdpytujeUrzadzenia):
                    // The flag was reset before the poll thread started, so a true value left from
                    // an earlier round cannot end this wait early.
                    if (odpytacz.flagaKoncaSafe)
                    {
                       
                        descriptionLabel.Text = "Czy usłyszałeś buzer odbiornika ID, którym jesteś zainteresowany?";

                        MakeYesNoRepeatButton();

                        ObecnyStan = Stan.CzekamNaWyborUzytkownika;
                    }
                    break;
                case (Stan.PodzielNaPolowe):
                    // Takes the first Count/2 receivers, rounded down: with 5 candidates 2 are
                    // sounded, then Yes leaves those 2 and No leaves the other 3.
                    if (wszystkie.Count > 1)
                    {
                        polowa.Clear();
                        for (int i = 0; i < wszystkie.Count / 2; i++)
                            polowa.Add(wszystkie[i]);
                        ObecnyStan = Stan.WywolajOdpytywanieUrzadzen;
                    }
                    else
                    {
                        // With one candidate or none left, the search ends and the final stage
                        // polls wszystkie once more so the user can confirm by ear.
                        descriptionLabel.Text = "Identyfikacja skończona!" + Environment.NewLine +
                          "Wybrany odbiornik ID zostanie ponownie wywołane dla upewnienia się czy to napewno on.";

                        MakeOKButton();
                        znalezionoJednoUrzadzenie = true;
                        ObecnyStan = Stan.CzekamNaPotwierdzenieUzytkownikaPrzedOdpytaniem;
                    }
                    break;
                case (Stan.WywolajOdpytywanieUrzadzen):
                    if (znalezionoJednoUrzadzenie)
                        odpytacz.urzadzeniaDoOdpytania = wszystkie;
                    else
                        odpytacz.urzadzeniaDoOdpytania = polowa;
                    descriptionLabel.Text = "Słuchaj buzera odbiornika ID...";
                    
                    HideButtons();
                    // Reset before the thread starts, so the wait state reacts only to this
                    // round's completion.
                    odpytacz.flagaKoncaSafe = false;

                    // A new thread for each round keeps the UI thread free, so ticks and redraws
                    // continue while the buzzers sound.
                    watekOdpytywacza = new Thread(odpytacz.Odpytaj);
                    watekOdpytywacza.Start();

                    ObecnyStan = Stan.CzekajBoOdpytujeUrzadzenia;
                    break;
                case (Stan.UzytkownikTak):
                    // Here and in the final No branch the state is not changed, so the text is
                    // rewritten every tick and only the exit buttons end the dialog. With no
                    // receiver left nothing was sounded, so Yes ends as No does.
                    if (znalezionoJednoUrzadzenie && wszystkie.Count == 0)
                        ObecnyStan = Stan.UzytkownikNie;
                    else if (znalezionoJednoUrzadzenie)
                    {
                        descriptionLabel.Text = "Zidentyfikowany odbiornik ID:" + Environment.NewLine +
                            "ID: " + wszystkie[0].ID + Environment.NewLine +
                            "Nazwa: " + wszystkie[0].Nazwa;
                        HideButtons();
                        Exit2Button.Content = "Wyjdź";
                    }
                    else
                    {
                        // wszystkie is refilled from polowa rather than assigned to it, so the
                        // next split's polowa.Clear() cannot empty the candidates.
                        wszystkie.Clear();
                        foreach (Odbiornik odbiornik in polowa)
                            wszystkie.Add(odbiornik);
                        // With two or more left the user confirms the next round; with one,
                        // PodzielNaPolowe goes straight to the final stage.
                        if (wszystkie.Count > 1)
                        {
                            descriptionLabel.Text = "Szukamy odbiornika ID!" + Environment.NewLine +
                                "Skup się, nasłuchuj buzera odbiornika!";
                            MakeOKButton();
                            ObecnyStan = Stan.CzekamNaPotwierdzenieUzytkownikaPrzedOdpytaniem;
                        }
                        else
                        {
                            ObecnyStan = Stan.PodzielNaPolowe;
                        }
                    }
                    break;
                case (Stan.UzytkownikNie):
                    if (znalezionoJednoUrzadzenie)
                    {
                        descriptionLabel.Text = "Nie udało się zidentyfikować odbiornika ID, którym jesteś zainteresowany " +
                            "pośród znalezionych odbiorników." +

                            " Sprawdź czy jest ona podłączona do zasilania i spróbuj ponownie" +
                            " wyszukać urządzenia, a następnie powtórz proces identyfikacji.";
                        HideButtons();
                        Exit2Button.Content = "Wyjdź";
                    }
                    else
                    {
                        // No means the wanted receiver is in the unsounded half, so the sounded
                        // ones are removed: 5 candidates with 2 sounded leave 3.
                        foreach (Odbiornik odbiornik in polowa)                        
                            wszystkie.Remove(odbiornik);                        
                        if (wszystkie.Count > 1)
                        {
                            descriptionLabel.Text = "Szukamy odbiornika ID!" + Environment.NewLine +
                                 "Skup się, nasłuchuj buzera odbiornika!";
                            MakeOKButton();
                            ObecnyStan = Stan.CzekamNaPotwierdzenieUzytkownikaPrzedOdpytaniem;
                        }
                        else
                        {
                            ObecnyStan = Stan.PodzielNaPolowe;
                        }
                    }
                    break;
                case (Stan.UzytkownikPowtorz):
                    // Replays the same round: polowa has not changed since the split, and in the
                    // final stage wszystkie is polled again.
                    ObecnyStan = Stan.WywolajOdpytywanieUrzadzen;
                    break;
            }
        }

        /// <summary>
        /// The click handlers only set flags; the next tick of ProcesIdentyfikacji interprets them
        /// according to the current state.
        /// </summary>
        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            przyciskTakZostalWcisniety = true;
        }

        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            przyciskNieZostalWcisniety = true;
        }

        private void repeatButton_Click(object sender, RoutedEventArgs e)
        {
            przyciskPowtorzZostalWcisniety = true;
        }

        private void HideButtons()
        {
            noButton.Visibility = Visibility.Hidden;
            yesButton.Visibility = Visibility.Hidden;
            repeatButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Turns noButton into the OK button, so an OK click sets przyciskNieZostalWcisniety, which
        /// the confirmation state reads as the go-ahead.
        /// </summary>
        private void MakeOKButton()
        {
            noButton.Content = "Ok";
            noButton.Visibility = Visibility.Visible;
            yesButton.Visibility = Visibility.Hidden;
            repeatButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Restores noButton's No label for the Yes/No/Repeat question.
        /// </summary>
        private void MakeYesNoRepeatButton()
        {
            noButton.Content = "Nie";
            noButton.Visibility = Visibility.Visible;
            yesButton.Visibility = Visibility.Visible;
            repeatButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Dragging starts only from the label named label_Copy; a click on anything that is not a
        /// Label makes the cast null, and the exception this throws is swallowed by the empty
        /// catch.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                String source = (e.Source as Label).Name;
                if ("label_Copy" == source)
                {
                    DragMove();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The receiver is returned only when the final stage was reached and a candidate remains;
        /// the handler gets it as the sender with null event args, and the timer is stopped before
        /// the window closes.
        /// </summary>
        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            znalezioneUrzadzenie = null;
            if (znalezionoJednoUrzadzenie && wszystkie.Count > 0)
                znalezioneUrzadzenie = wszystkie[0];
            finishEventHandler(znalezioneUrzadzenie, null);
            Timer_100ms.Stop();
            Close();
        }

        private void MinimalizeButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).WindowState = WindowState.Minimized;
        }
    }
}
