/*
 * Holds the axis list passed to the constructor, exposed read-only as the same list object, and a
 * selected axis that can be set freely; the setter does not check that the axis is in the list.
 */
using Valrolor.DriveManager.Model;
using System.Collections.Generic;

namespace Valrolor.DriveManager.ViewModel
{
    internal class MonitorSelectViewModel
    {
        private List<DriveAxis> asseList = null;
        private DriveAxis asseSelezionato = null;

        public List<DriveAxis> AsseList
        {
            get { return asseList; }
        }

        public DriveAxis AsseSelezionato
        {
            get { return asseSelezionato; }
            set { asseSelezionato = value; }
        }

        public MonitorSelectViewModel(List<DriveAxis> axisList)
        {
            asseList = axisList;
        }


    }
}
