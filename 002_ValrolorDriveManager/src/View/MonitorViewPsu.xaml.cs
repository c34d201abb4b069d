/*
 * Loads the control's XAML-defined visual tree; the code-behind assigns no DataContext and wires
 * no handlers.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for MonitorViewPsu.xaml
	/// </summary>
	public partial class MonitorViewPsu : UserControl
	{
		public MonitorViewPsu()
		{
			InitializeComponent();
		}
	}
}
