/*
 * Pairs a content view with a title control for one drive axis. The title control takes its look
 * from the application resource "TitleTemplate", and once that template is applied, its
 * PART_AxisName text block is bound to the axis's AxisName.
 */
using System.Windows.Controls;
using Valrolor.DriveManager.Model;
using System.Windows;

namespace Valrolor.DriveManager.ViewModel
{
    public class ShellContent
    {        
        TitleControl shellTitleCtl;
        Control shellContentCtl;
        public ShellContent(Control view, DriveAxis axis)
        {
            shellTitleCtl = new TitleControl(axis);
            shellContentCtl = view; 
            // The cast throws if the resource is not a ControlTemplate. The template is set here
            // so that OnApplyTemplate can later find PART_AxisName in it.
            ControlTemplate a = (ControlTemplate)Application.Current.Resources["TitleTemplate"];
            shellTitleCtl.Template = a;
        }
        public Control Title
        {
            get
            {
                return shellTitleCtl;
            }
        }
        public Control View
        {
            get
            {
                return shellContentCtl;
            }
        }
    }

    class TitleControl : Control
    {
        DriveAxis axis;

        public override void OnApplyTemplate()
        {
             // The as-cast gives null when the template has no TextBlock named PART_AxisName, and
             // the next line then throws.
             TextBlock text = this.GetTemplateChild("PART_AxisName") as TextBlock;
             text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("AxisName") { Source = axis });                   
        }
        public TitleControl(DriveAxis axis)
        {
            this.axis = axis;                                                
        }
        

    }


}
