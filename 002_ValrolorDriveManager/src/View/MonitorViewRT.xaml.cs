/*
 * Monitoring page code-behind that only loads its XAML layout and sets no DataContext.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for MonitorViewRT.xaml
	/// </summary>
	public partial class MonitorViewRT : UserControl
	{
		public MonitorViewRT()
		{
			InitializeComponent();
		}
	}
}
