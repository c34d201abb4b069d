/*
 * Declares a callback that reports a boolean result, and a three-valued outcome (OK, ERROR, WAIT)
 * used when trying to advance.
 */
using System;
using System.Windows;
using System.Timers;
using BootLoaderCAN.HexFile;
using BootLoaderCAN.Resources;
using Microsoft.Win32;
using Valrolor.IO.CAN;

namespace BootLoaderCAN.ViewModel
{
    public delegate void GoNextDelegate(Boolean result);

    #region try go next enum
    public enum TryGoNextEnum
    {
        OK,
        ERROR,
        WAIT
    }
    #endregion
}
