/*
 * Information page control whose code-behind only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
	/// <summary>
	/// Interaction logic for InfoViewWind.xaml
	/// </summary>
	public partial class InfoViewWind : UserControl
	{
		public InfoViewWind()
		{
			InitializeComponent();
		}
	}
}
