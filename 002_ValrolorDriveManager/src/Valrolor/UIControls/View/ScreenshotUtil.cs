/*
 * Renders a WPF element to a PNG file. The element is laid out again at its desired size with no
 * scaling and drawn into a 96 DPI bitmap that includes its margins. The bitmap is encoded and
 * written to disk, and then the element's old layout transform is restored and it is laid out once
 * more.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace Valrolor.UIControls.View
{
    static class ScreenshotUtil
    {
        /// <summary>
        /// Width and height come from the element's actual size after this layout pass, plus its
        /// margins.
        /// </summary>
        public static void ExportElementToPng(FrameworkElement element, string filename)
        {
            if (element == null)
            {
                // A null element writes no file and raises no error.
                return;
            }

            //Backup the element's transform property 
            var oldTransform = element.LayoutTransform;
            // A unit scale makes the bitmap match the element's unscaled size, even if a zoom
            // transform is applied on screen.
            element.LayoutTransform = new ScaleTransform(1.0, 1.0);
            //Measure the element's size 
            element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            //Sets the element's size to the specified values         
            element.Arrange(new Rect(new Point(0, 0), element.DesiredSize));

            //Get the element's height including its margins 
            var elementHeight = element.ActualHeight + element.Margin.Top + element.Margin.Bottom;

            //bitmap of the element 
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)(element.ActualWidth + element.Margin.Left + element.Margin.Right),
                                                            (int)(elementHeight), 96, 96, PixelFormats.Default);
            //Render changes to an Element or Visual object and populate the bmp variable with that changes 
            bmp.Render(element);
            // FileMode.Create makes a new file or overwrites an existing one. The bitmap width is
            // truncated to whole pixels: for example, an actual width of 400.6 with 5-pixel left
            // and right margins gives 410 pixels.
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                encoder.Save(stream);
            }

            //Revert back to the element's original transform, 
            //otherwise it won't appear back in the window. 
            element.LayoutTransform = oldTransform;
            //Measure it in it's original size 
            element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            //Arange the element in it's original size 
            element.Arrange(new Rect(new Point(0, 0), element.DesiredSize));
        }

    }
}
