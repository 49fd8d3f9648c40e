/*
 * Code-behind of a WPF window that loads its XAML layout and tags itself with
 * IGuestRegistrationView, an empty extension of IView.
 */
using System.Windows;

namespace SailPlayPlugin.Views.GuestRegistration
{
    public interface IGuestRegistrationView : IView
    {
    }

    public partial class GuestRegistrationView : Window, IGuestRegistrationView
    {
        public GuestRegistrationView()
        {
            InitializeComponent();
        }
    }
}
