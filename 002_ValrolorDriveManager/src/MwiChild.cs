/*
 * A child window on the canvas of the main window (the monitors and the terminal): a title bar
 * with icon, title and close button above the content. Dragging the title bar moves the window on
 * the canvas; a click anywhere on it brings it to the front through its MwiParent; the close
 * button (or Close()) takes it off through MwiParent.RemoveChild.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Valrolor.DriveManager
{
    /// <summary>
    /// A ContentControl whose whole look comes from the template parsed in its constructor;
    /// OnApplyTemplate then wires closing and dragging to the named parts of that template.
    /// </summary>
    public class MwiChild : ContentControl
    {
        /// <summary>
        /// The template's TextBlock reads this through a TemplatedParent binding, so changing Title
        /// updates the bar at once; its default is the empty string.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MwiChild), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(MwiChild), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(MwiChild), new PropertyMetadata(false));

        /// <summary>
        /// OnApplyTemplate looks up PART_TitleBar and PART_Close by name. If either name changes
        /// here, that lookup returns null and closing or dragging silently stops working. The
        /// Transparent background makes the whole title bar take mouse hits, not only its icon and
        /// text.
        /// </summary>
        private const string TemplateXaml =
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
            "xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='ContentControl'>" +
            "<Border BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='1' Background='{TemplateBinding Background}'>" +
            "<DockPanel>" +
            "<DockPanel x:Name='PART_TitleBar' DockPanel.Dock='Top' Height='24' Background='Transparent'>" +
            "<Button x:Name='PART_Close' DockPanel.Dock='Right' Content='X' Width='20' Margin='2'/>" +
            "<Image Source='{Binding Icon, RelativeSource={RelativeSource TemplatedParent}}' Width='16' Height='16' Margin='4,0'/>" +
            "<TextBlock Text='{Binding Title, RelativeSource={RelativeSource TemplatedParent}}' Foreground='White' VerticalAlignment='Center'/>" +
            "</DockPanel>" +
            "<ContentPresenter/>" +
            "</DockPanel>" +
            "</Border>" +
            "</ControlTemplate>";

        private FrameworkElement titleBar;
        /// <summary>
        /// The point in the child where the press landed. It is subtracted from the pointer's
        /// canvas position so the child keeps that grip point under the pointer. Example: a press
        /// at (30,10) and a pointer at (200,150) on the canvas put the child at Left 170, Top 140.
        /// </summary>
        private Point dragStart;
        /// <summary>
        /// True only while the title bar holds mouse capture, so moves without a press are ignored.
        /// </summary>
        private bool dragging;

        public MwiChild()
        {
            // Each child parses its own copy of the template before WPF applies it, and applying
            // it calls OnApplyTemplate.
            Template = (ControlTemplate)XamlReader.Parse(TemplateXaml);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>The view model shown in the child (a monitor's or the terminal's).</summary>
        public object ViewModel { get; set; }

        /// <summary>The smallest size the child takes; MainWindow staggers new children by it.</summary>
        public Size MinSize
        {
            // MinWidth and MinHeight default to 0, so without them the size is (0,0) and
            // MainWindow's staggering offset is zero.
            get { return new Size(MinWidth, MinHeight); }
        }

        /// <summary>
        /// While this is null, neither Close nor the promotion to front on a click does anything.
        /// </summary>
        public MainWindow MwiParent { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing part is skipped, not treated as an error.
            Button close = GetTemplateChild("PART_Close") as Button;
            if (close != null)
                close.Click += (s, e) => Close();
            titleBar = GetTemplateChild("PART_TitleBar") as FrameworkElement;
            if (titleBar != null)
            {
                titleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
                titleBar.MouseMove += TitleBar_MouseMove;
                titleBar.MouseLeftButtonUp += TitleBar_MouseLeftButtonUp;
            }
        }

        /// <summary>Takes the child off its parent's canvas.</summary>
        public void Close()
        {
            if (MwiParent != null)
                MwiParent.RemoveChild(this);
        }

        /// <summary>
        /// The preview event tunnels before the content handles the click, so a click on a button
        /// inside the child also brings the child to the front.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (MwiParent != null)
                MwiParent.PromoteChildToFront(this);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(this);
            // Capture keeps move events coming when the pointer runs off the bar. If capture
            // fails, dragging stays false.
            dragging = titleBar.CaptureMouse();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (!dragging)
                return;
            // The child's visual parent is taken as the canvas and positions are measured against
            // it. A parent that is not a UIElement stops the move.
            UIElement canvas = VisualTreeHelper.GetParent(this) as UIElement;
            if (canvas == null)
                return;
            Point p = e.GetPosition(canvas);
            // Max clamps at 0, so the child cannot pass the canvas's left or top edge; right and
            // bottom are not clamped.
            Canvas.SetLeft(this, System.Math.Max(0, p.X - dragStart.X));
            Canvas.SetTop(this, System.Math.Max(0, p.Y - dragStart.Y));
        }

        private void TitleBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the flag before releasing capture, so no later move repositions the child.
            dragging = false;
            titleBar.ReleaseMouseCapture();
        }
    }
}
