/*
 * Code-behind for an operation-mode panel: the constructor loads the markup, and no DataContext or
 * handlers are set here.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for WindGenMode1View.xaml
	/// </summary>
	public partial class WindGenMode1View : UserControl
	{
		public WindGenMode1View()
		{
			InitializeComponent();
		}
	}
}
