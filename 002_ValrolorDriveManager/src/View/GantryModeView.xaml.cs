/*
 * Gantry operation-mode panel; the code-behind only loads the XAML layout and sets no DataContext.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for GantryModeView.xaml
	/// </summary>
	public partial class GantryModeView : UserControl
	{
		public GantryModeView()
		{
			InitializeComponent();
		}
	}
}
