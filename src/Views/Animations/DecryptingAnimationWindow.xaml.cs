using System.Windows;

namespace RaltaNix.Views.Animations
{
    /// <summary>
    /// Interaction logic for DecryptingAnimationWindow.xaml
    /// </summary>
    public partial class DecryptingAnimationWindow : Window
    {
        public DecryptingAnimationWindow()
        {
            // Loads the XAML; the named RotateTransform field stays null until this runs.
            InitializeComponent();
        }
    }
}
