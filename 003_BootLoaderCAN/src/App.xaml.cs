using System.Windows;

namespace BootLoaderCAN
{
    public partial class App : Application
    {
    }
}
