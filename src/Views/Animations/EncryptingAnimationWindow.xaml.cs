using System.Windows;

namespace RaltaNix.Views.Animations
{
    /// <summary>
    /// Interaction logic for EncryptingAnimationWindow.xaml
    /// </summary>
    public partial class EncryptingAnimationWindow : Window
    {
        public EncryptingAnimationWindow()
        {
            // Loads the XAML; the named RotateTransform field stays null until this runs.
            InitializeComponent();
        }
    }
}
