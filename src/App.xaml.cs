using System.Windows;

namespace BrakeBiasHelper
{
    public partial class App : Application
    {
    }
}
