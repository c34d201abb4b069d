/*
 * Holds one fault log entry: the fault and its number as settable text, plus a numeric timestamp,
 * with no checks or change notification.
 */
namespace Valrolor.DriveManager.ViewModel
{
   /// <summary>
   /// FaultLog класса
   /// </summary>
   public class FaultLog
   {
      /// <summary>
      /// Fault
      /// </summary>
      public string Fault
      {
         get; set;
      }

      /// <summary>
      /// Номер Fault
      /// </summary>
      public string FaultNumber
      {
         get; set;
      }

      /// <summary>
      /// Момент появления Fault
      /// </summary>
      public uint TimeStamp
      {
         get; set;
      }
   }
}
