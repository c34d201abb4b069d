/*
 * Backs the encoder nameplate dialog of an EnDat 2.2 transducer. While it reads the nameplate from
 * the drive, the static IsNameplateRefreshing is set, so that the feedback screen's background
 * monitor holds back its own transducer reads until the dialog's reads are over.
 */
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.ViewModel
{
    public class EncoderNameplateViewModel : AbstractViewModel
    {
        private static volatile bool isNameplateRefreshing;

        /// <summary>
        /// True while a nameplate view model reads from the drive.
        /// </summary>
        public static bool IsNameplateRefreshing
        {
            get { return isNameplateRefreshing; }
        }

        public EncoderNameplateViewModel(DriveAxis axis)
            : base(axis)
        {
            ViewModelName = "Encoder Nameplate";
        }

        public override void RefreshContent()
        {
            isNameplateRefreshing = true;
            try
            {
                base.RefreshContent();
            }
            finally
            {
                isNameplateRefreshing = false;
            }
        }

        public override void ReloadViewSync()
        {
            isNameplateRefreshing = true;
            try
            {
                base.ReloadViewSync();
            }
            finally
            {
                isNameplateRefreshing = false;
            }
        }
    }
}
