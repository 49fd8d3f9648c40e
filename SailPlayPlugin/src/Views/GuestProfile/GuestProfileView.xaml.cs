/*
 * Code-behind of a WPF window that loads its XAML layout and tags itself with IGuestProfileView,
 * an empty extension of IView.
 */
using System.Windows;

namespace SailPlayPlugin.Views.GuestProfile
{
    public interface IGuestProfileView : IView
    {
    }

    public partial class GuestProfileView : Window, IGuestProfileView
    {
        public GuestProfileView()
        {
            InitializeComponent();
        }
    }
}
