using System.Windows;

namespace RaltaNix.Views.Animations
{
    /// <summary>
    /// Interaction logic for LostConnectionWindow.xaml
    /// </summary>
    public partial class LostConnectionAnimation : Window
    {
        public LostConnectionAnimation()
        {
            // Loads LostConnectionWindow.xaml via its x:Class; renaming either side breaks this
            // call.
            InitializeComponent();
        }
    }
}
