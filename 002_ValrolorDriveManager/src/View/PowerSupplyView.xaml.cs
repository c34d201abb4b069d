/*
 * Power-supply page code-behind whose constructor only loads the XAML layout; this class sets no
 * DataContext and handles no events.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using Valrolor.DriveManager.ViewModel.Utilities;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for PowerSupplyView.xaml
	/// </summary>
	public partial class PowerSupplyView : UserControl
	{
		public PowerSupplyView()
		{
			InitializeComponent();
		}
	}
}
