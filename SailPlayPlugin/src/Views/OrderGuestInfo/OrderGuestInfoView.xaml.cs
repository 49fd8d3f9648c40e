/*
 * Code-behind of a WPF window that loads its XAML layout and tags itself with IOrderGuestInfoView,
 * an empty extension of IView.
 */
using System.Windows;

namespace SailPlayPlugin.Views.OrderGuestInfo
{
    public interface IOrderGuestInfoView : IView
    {
    }

    public partial class OrderGuestInfoView : Window, IOrderGuestInfoView
    {
        public OrderGuestInfoView()
        {
            InitializeComponent();
        }
    }
}
