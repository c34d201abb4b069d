/*
 * Holds a nominal and a peak current rating as unsigned 16-bit values, set through the constructor
 * or the properties.
 */
using System;

namespace Valrolor.DriveManager.Model
{
    public class DriveAxisSize
    {
        public UInt16 NominalCurrent { get; set; }
        public UInt16 PeakCurrent { get; set; }

        public DriveAxisSize() : base() { }

        public DriveAxisSize(UInt16 nomCurr, UInt16 pkCurr)
        {
            this.NominalCurrent = nomCurr;
            this.PeakCurrent = pkCurr;
        }


    }
}
