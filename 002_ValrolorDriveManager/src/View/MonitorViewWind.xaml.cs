/*
 * Monitoring page code-behind that loads its XAML layout and adds no state, DataContext or event
 * handling.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for MonitorViewWind.xaml
	/// </summary>
	public partial class MonitorViewWind : UserControl
	{
		public MonitorViewWind()
		{
			InitializeComponent();
		}
	}
}
