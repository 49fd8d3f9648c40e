/*
 * Code-behind of a WPF window that loads its XAML layout and tags itself with INewCardView, an
 * empty extension of IView.
 */
using System.Windows;

namespace SailPlayPlugin.Views.NewCard
{
    public interface INewCardView : IView
    {
    }

    public partial class NewCardView : Window, INewCardView
    {
        public NewCardView()
        {
            InitializeComponent();
        }
    }
}
