/*
 * Torque operation-mode panel code-behind that loads its XAML layout and adds no logic or
 * DataContext.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for InternalTorqueView.xaml
	/// </summary>
	public partial class InternalTorqueView : UserControl
	{
		public InternalTorqueView()
		{
			InitializeComponent();
		}
	}
}
