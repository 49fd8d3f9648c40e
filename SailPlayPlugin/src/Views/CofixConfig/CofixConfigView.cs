using CofixDeliveryClient.Models;
using System.Windows.Controls;

namespace SailPlayPlugin.Views.CofixConfig
{
    /// <summary>
    /// Логика взаимодействия для CofixConfigView.xaml
    /// </summary>
    public partial class CofixConfigView : ICofixConfigView
    {
        /// <summary>
        /// The markup is supplied by CofixConfigView.xaml through InitializeComponent; closing the
        /// window disposes its view model.
        /// </summary>
        public CofixConfigView()
        {
            InitializeComponent();
            Closed += (sender, e) => (DataContext as System.IDisposable)?.Dispose();
        }
    }
}
