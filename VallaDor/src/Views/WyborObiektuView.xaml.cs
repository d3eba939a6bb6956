using System.Windows.Controls;

namespace VallaDor.Views
{
    /// <summary>
    /// Wybór obiektu i wjazdu z szukaniem w oknach akcji (DodajAkcje_IDView, DodajAkcje_Blokujacy*View)
    /// </summary>
    public partial class WyborObiektuView : UserControl
    {
        public WyborObiektuView()
        {
            InitializeComponent();
        }
    }
}
