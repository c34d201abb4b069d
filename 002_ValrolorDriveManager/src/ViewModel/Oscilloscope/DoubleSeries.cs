/*
 * Holds chart points as a list of X/Y pairs and hands out their X and Y coordinates as separate
 * arrays.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    internal class XYPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
    internal class DoubleSeries : List<XYPoint>
    {
        public DoubleSeries()
            : base()
        {
        }

        public DoubleSeries(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Each read copies the coordinates into a new array, so a copy taken earlier does not
        /// follow later changes to the list.
        /// </summary>
        public IList<double> XData
        {
            get
            {
                return this.Select(x => x.X).ToArray();
            }
        }

        public IList<double> YData
        {
            get
            {
                return this.Select(x => x.Y).ToArray();
            }
        }
    }
}
