/*
 * Declares a three-state step result, a callback that takes one boolean result, and a list of
 * physical drive variants ending in None.
 */
using BootLoaderEtherCAT.IO;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Xml.Schema;
using System.Data.SqlTypes;
using Ionic.Zip;
using BootLoaderEtherCAT.Model;
using Valrolor.IO.CANopen;
using BootLoaderEtherCAT.Resources;


namespace BootLoaderEtherCAT.ViewModel
{
    public enum TryGoNextEnum
    {
        OK = 0, ERROR, WAIT
    }

    public delegate void GoNextDelegate( bool result );

    enum PhisicalVersion
    {
        dm2020_dam = 0,
        dm2020_das,
        dm2020_sa,
        ds2020_sa,
        dr2020_sa,
        di2020_sa,
        dw2020_gen_dam,
        dw2020_gen_das,
        dw2020_gen,
        /// <summary>
        /// None comes last, so its value, 9, equals the number of named variants before it.
        /// </summary>
        None
    };

}
