using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MvvmTest {
    /// <summary>
    /// Interaction logic for Page1.xaml
    /// </summary>
    public partial class Page1 : Page {
        
        /// <summary>
        /// Named controls must exist before registration looks them up by name.
        /// </summary>
        public Page1() {
            InitializeComponent();
        }
    }
}
