using System.Windows;
using System.Windows.Markup;

namespace MvvmTest {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
    }
}
