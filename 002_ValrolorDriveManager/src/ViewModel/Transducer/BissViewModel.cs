/*
 * Settings of a BiSS encoder on one feedback interface (itfNumber counts from 1, as for the other
 * transducers). The feedback screens show it only while BiSS is the selected transducer.
 */
using System;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel.Transducer
{
    public class BissViewModel : AbstractViewModel
    {
        private readonly Int16 itfNumber;

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public BissViewModel(DriveAxis axis, Int16 itfNumber)
            : base(axis)
        {
            this.itfNumber = itfNumber;
            ViewModelName = "Biss";
        }
    }
}
