// Stand-in for the Xceed WPF toolkit, which the registry does not serve: only MaskedTextBox, a
// plain TextBox under the toolkit's XAML namespace.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class MaskedTextBox : TextBox { }
}
