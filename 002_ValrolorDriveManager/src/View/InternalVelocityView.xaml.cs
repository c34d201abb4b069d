/*
 * Velocity operation-mode panel whose code-behind only loads the XAML layout, without a
 * DataContext or handlers.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for InternalVelocityView.xaml
	/// </summary>
	public partial class InternalVelocityView : UserControl
	{
		public InternalVelocityView()
		{
			InitializeComponent();
		}
	}
}
