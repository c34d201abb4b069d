/*
 * Operation-mode panel whose code-behind does nothing beyond loading the XAML layout; it sets no
 * DataContext itself.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for WindGenModeView.xaml
	/// </summary>
	public partial class WindGenModeView : UserControl
	{
		public WindGenModeView()
		{
			InitializeComponent();
		}
	}
}
