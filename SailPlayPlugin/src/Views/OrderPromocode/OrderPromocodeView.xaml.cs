/*
 * Code-behind of a WPF window that loads its XAML layout and tags itself with IOrderPromocodeView,
 * an empty extension of IView.
 */
using System.Windows;

namespace SailPlayPlugin.Views.OrderPromocode
{
    public interface IOrderPromocodeView : IView
    {
    }

    public partial class OrderPromocodeView : Window, IOrderPromocodeView
    {
        public OrderPromocodeView()
        {
            InitializeComponent();
        }
    }
}
