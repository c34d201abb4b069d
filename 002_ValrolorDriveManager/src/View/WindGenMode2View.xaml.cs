/*
 * Operation-mode panel code-behind that only loads its XAML layout and assigns no DataContext or
 * event handling.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for WindGenMode2View.xaml
	/// </summary>
	public partial class WindGenMode2View : UserControl
	{
		public WindGenMode2View()
		{
			InitializeComponent();
		}
	}
}
