using System.Windows;

namespace VallaDor
{
    public partial class App : Application
    {
    }
}
