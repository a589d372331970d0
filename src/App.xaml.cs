using System.Windows;

namespace ClubManager
{
    public partial class App : Application
    {
    }
}
