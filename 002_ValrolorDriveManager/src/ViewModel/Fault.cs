/*
 * Maps one drive fault input to a view model. The constructor splits the fault number into a
 * status-word index and a bit position, and registers the parameter names for its reaction and
 * status word. Each assignment to Fausts tests that bit, sets State and a newly loaded image, and
 * raises a Status change. Changing Reaction passes the new value to UpdateObjectDictionary before
 * notifying. DisplayStringAttribute lets fields carry a literal label or a resource key.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using System;
using System.Windows.Media.Imaging;

namespace Valrolor.DriveManager.ViewModel
{
   /// <summary>
   /// Applies to fields only. Value comes from the one-argument constructor; the parameterless one
   /// leaves it null, so ResourceKey is set by name instead.
   /// </summary>
   [AttributeUsage(AttributeTargets.Field)]
   public sealed class DisplayStringAttribute : System.Attribute
   {
      private readonly string value;

      public string Value { get { return this.value; } }

      public string ResourceKey { get; set; }

      /// <summary>
      /// Называет элемент некоторой строкой.
      /// </summary>
      /// <param name="value">Обозначение элемента.</param>
      public DisplayStringAttribute(string value)
      {
         this.value = value;
      }

      public DisplayStringAttribute()
      {
      }
   }

   /// <summary>
   /// Класс описывает модель входа Fault
   /// </summary>
   public class Fault : AbstractViewModel
   {
      #region Public Fields
      /// <summary>
      /// Индекс элемента массива fausts, в котором расположен бит входа Fault
      /// </summary>
      public uint fausts_index;

      /// <summary>
      /// Смещение для проверки бита FaultState
      /// </summary>
      public int fausts_offset;
      #endregion

      #region Private Fields
      /// <summary>
      /// Image для grid в котором отображается Fault
      /// </summary>
      private BitmapImage status;

      /// <summary>
      /// ID входа Fault
      /// </summary>
      private byte faultID;

      /// <summary>
      /// Реакция входа Fault
      /// </summary>
      private FaultReactionEnum reaction;

      /// <summary>
      /// Значения входов Fault
      /// </summary>
      private uint fausts;
      #endregion

      #region Public Properties
      /// <summary>
      /// Состояние входа Fault
      /// </summary>
      public FaultState State
      {
         get;
         set;
      }

      /// <summary>
      /// Image для grid в котором отображается Fault
      /// </summary>
      public BitmapImage Status
      {
         get { return status; }
         set
         {
            status = value;
         }
      }

      /// <summary>
      /// ID входа Fault
      /// </summary>
      public byte FaultID
      {
         get
         {
            return faultID;
         }
         set
         {
            faultID = value;
         }
      }

      /// <summary>
      /// Описание входа Fault
      /// </summary>
      public string FaultDescription
      {
         get;
         set;
      }

      /// <summary>
      /// Реакция входа Fault 
      /// </summary>
      public FaultReactionEnum Reaction
      {
         get { return reaction; }
         set
         {
            // Assigning the current reaction again sends nothing to the object dictionary and
            // raises no event; on a real change the dictionary is updated before listeners hear of
            // it.
            if (reaction != value)
            {
               reaction = value;
               //обновление содержимого словаря
               UpdateObjectDictionary("Reaction", reaction);
               //уведомление об изменении свойства
               OnPropertyChanged("Reaction");

            }
         }
      }

      /// <summary>
      /// Имя аналогового входа Fault
      /// </summary>
      public string AnalogicFault
      {
         get;
         set;
      }

      /// <summary>
      /// Помощь для входа Fault
      /// </summary>
      public string HelpDescription { get; set; }
      /// <summary>
      /// ссылка на индивидуальное значения входа Fault
      /// </summary>
      public uint Fausts
      {
         get { return fausts; }
         set
         {
            // Every assignment re-derives State and Status, even when the word is unchanged.
            fausts = value;
            //получения статуса входа в котором расположен Fault
            if ((fausts & (1u << fausts_offset)) != 0)
            {
               // Example: faultID 37 gives offset 5, so a word of 0x20 selects FAULT, while 0x1F
               // selects OK.
               State = FaultState.FAULT;
               Status = createImage("/Images/fault.png");
            }
            else
            {
               State = FaultState.OK;
               Status = createImage("/Images/ok.png");
            }
            // State and Status raise no events of their own, so this one notification carries the
            // image change to the view; State changes are never announced.
            OnPropertyChanged("Status");
         }
      }
      #endregion
      #region Constructors
      /// <summary>
      /// Инициализирует экземпляр класса Fault.
      /// </summary>
      /// <param name="axis">Обозначение модели оси</param>
      /// <param name="faultID">Обозначение входа Fault</param>
      /// <param name="isFaustsArray">Признак того, что значения входов Fault хранятся в массиве</param>
      public Fault(DriveAxis axis, byte faultID, bool isFaustsArray)
         : base(axis, false)
      {

         //расчет массива расположения входа Fault и смещение для битового сравнения
         fausts_index = (uint)faultID / 32;
         // Faults map 32 to a status word: faultID 37 gives index 1 and offset 5. Because faultID
         // is a byte, the index stays in 0..7 and the offset in 0..31, which keeps the shift in
         // range.
         fausts_offset = faultID % 32;

         ViewModelName = UIStrings.viewNameFaultDisplay;
         //формирования ссылок в соответствующих значений входа Fault для читки и записи
         AddProperty("Reaction", "faurea[" + faultID.ToString() + "]");
         // With an array, the property binds to fausts[index], such as fausts[1] for fault 37.
         // Otherwise it binds to the single word, and only the offset picks the bit, so fault 37
         // reads bit 5 of that word.
         if (isFaustsArray)
            AddProperty("Fausts", "fausts[" + fausts_index.ToString() + "]");
         else
            AddProperty("Fausts", "fausts");
      }
      #endregion

      #region Private Methods
      /// <summary>
      /// Builds a new image on each call from an application-relative path; UriSource must be set
      /// between BeginInit and EndInit to take effect.
      /// </summary>
      private BitmapImage createImage(string imagePath)
      {
         BitmapImage _Image = new BitmapImage();
         _Image.BeginInit();
         _Image.UriSource = new Uri(imagePath, UriKind.Relative);
         _Image.EndInit();
         return _Image;
      }
      #endregion
   }
}
