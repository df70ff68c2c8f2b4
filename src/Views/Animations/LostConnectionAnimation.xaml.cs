using System.Windows;

namespace RaltaNix.Views.Animations
{
    /// <summary>
    /// Interaction logic for LostConnectionAnimation.xaml
    /// </summary>
    public partial class LostConnectionAnimation : Window
    {
        public LostConnectionAnimation()
        {
            InitializeComponent();
        }
    }
}
