/*
 * A reusable circular progress control that caps the frame rate of every WPF timeline in the
 * application at 30 frames per second.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    public partial class CircularProgressBar : UserControl
    {
        /// <summary>
        /// The static constructor runs once, before the first instance is created. Because the
        /// metadata is overridden on Timeline itself, the cap becomes the default for all
        /// animations in the process, not only this control's.
        /// </summary>
        static CircularProgressBar()
        {
            // Definition der maximalen Bildfrequenz (FPS) für alle Animationen
            // Die Einstellung ist sinnvoll, um Animationsrucklern vorzubeugen

            // desired maximum frame-rate defined for animations
            //       set to 30 is a trade-off between overall performance abd effects smoothness
            Timeline.DesiredFrameRateProperty.OverrideMetadata
                 (
                    typeof(Timeline),
                    new FrameworkPropertyMetadata
                    {
                        DefaultValue = 30
                    }
                 );
        }

        // Standard-Konstructor 
        public CircularProgressBar()
        {
            // Builds the control's visual tree from its XAML.
            InitializeComponent();
        }
    }
}
