/*
 * Code-behind of a WPF window that loads its XAML layout and tags itself with IGuestCheckinView,
 * an empty extension of IView.
 */
using System.Windows;

namespace SailPlayPlugin.Views.GuestCheckin
{
    public interface IGuestCheckinView : IView
    {
    }

    public partial class GuestCheckinView : Window, IGuestCheckinView
    {
        public GuestCheckinView()
        {
            InitializeComponent();
        }
    }
}
