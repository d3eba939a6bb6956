using System.Windows.Controls;

namespace VallaDor.Views
{
    /// <summary>
    /// Klawisze pilota w oknach akcji (DodajAkcje_*View)
    /// </summary>
    public partial class KlawiszePilotaView : UserControl
    {
        public KlawiszePilotaView()
        {
            InitializeComponent();
        }
    }
}
