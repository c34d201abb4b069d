/*
 * Pairs a screen's view control with a title control for one drive axis. The title control takes
 * the application's TitleTemplate resource when it is built and, once WPF applies that template,
 * binds its axis-name text to the axis's AxisName.
 */
using Valrolor.DriveManager.Model;
using System.Windows.Controls;

namespace Valrolor.DriveManager.ViewModel
{ 
    public class ShellContent
    {
        private TitleControl shellTitleCtl;

        private System.Windows.Controls.Control shellContentCtl;

        public ShellContent(System.Windows.Controls.Control view, DriveAxis axis)
        {
            this.shellTitleCtl = new TitleControl(axis);
            this.shellContentCtl = view;
            ControlTemplate template_title = (ControlTemplate)System.Windows.Application.Current.Resources["TitleTemplate"];
            this.shellTitleCtl.Template = template_title;
        }

        public System.Windows.Controls.Control Title
        {
            get { return shellTitleCtl; }
        }

        public System.Windows.Controls.Control View
        {
            get { return shellContentCtl; }
        }
    }

    internal class TitleControl : Control
    {
        private DriveAxis axis;

        /// <summary>
        /// The template must contain a TextBlock named PART_AxisName. Without one, the as-cast
        /// returns null and this call throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            (this.GetTemplateChild("PART_AxisName") as TextBlock).SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("AxisName") { Source = this.axis});
        }

        public TitleControl(DriveAxis axis)
        {
            this.axis = axis;
        }
    }
}
