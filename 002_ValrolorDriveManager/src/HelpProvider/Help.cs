/*
 * Opens a localized CHM help file when the Help command is raised on any FrameworkElement. The
 * static constructor registers an attached Context property and a class-wide command binding, so
 * Executed runs for every element. Executed reads the binding path of the context control's Text
 * or SelectedValue and maps it through the view model's PropertyMap to an object dictionary entry
 * whose ID is the lookup key. That ID is found in Version\DBKeyWords.xml beside the executable to
 * get an Italian or English keyword. CallHelpByKeyWord does the same lookup for an ID the caller
 * passes in.
 */
using Valrolor.DriveManager.ViewModel;
using Valrolor.DriveManager.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;

using Valrolor.IO.CANopen;
using System.Xml;

namespace Valrolor.DriveManager.HelpProvider
{
    public class Help
    {
        #region Attached Properties

        /// <summary>
        /// Attached property naming the control whose data binding decides the help topic when F1
        /// is pressed inside an element that carries it.
        /// </summary>
        public static readonly DependencyProperty ContextProperty;

        static Help()
        {
            // Registered without metadata, so GetContext returns null on any element where Context
            // was never set.
            ContextProperty = DependencyProperty.RegisterAttached(
                "Context",
                typeof(Control),
                typeof(Help));

            // Register command handlers
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, Executed));
        }

        public static Control GetContext(DependencyObject d)
        {
            return (Control)d.GetValue(ContextProperty);
        }

        public static void SetContext(DependencyObject d, Control parentControl)
        {
            d.SetValue(ContextProperty, parentControl);
        }

        #endregion

        /// <summary>
        /// Handles the F1 key: finds the control set in the attached "Context" property,
        /// resolves the object dictionary entry bound to it and opens the help file
        /// at the keyword listed for that entry, or at its start page if there is none.
        /// </summary>
        /// <param name="sender">Contains the object sending the command.</param>
        /// <param name="args">Contains the command args.</param>
        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            var depObj = args.OriginalSource as DependencyObject;

            var context = GetContext(depObj);

            BindingExpression be = null;

            ODEntry oDEntry = null;

            // Only TextBox and ComboBox contexts are handled; any other context leaves be null, so
            // reading its path below throws, oDEntry stays null and the start page opens.
            if (context is TextBox)
            {
                be = context.GetBindingExpression(TextBox.TextProperty);
            }
            else if (context is ComboBox)
            {
                be = context.GetBindingExpression(ComboBox.SelectedValueProperty);
            }

            // Any exception from the binding path, the PropertyMap access or GetODEntry is
            // swallowed here, leaving oDEntry null.
            try
            {
                var path = be.ParentBinding.Path.Path;

                if (context is Control && ((Control)context).DataContext is AbstractViewModel)
                {
                    AbstractViewModel f = (AbstractViewModel)((Control)context).DataContext;

                    // PropertyMap[path] turns the bound property's path into the argument
                    // GetODEntry takes.
                    oDEntry = f.AxisDataService.GetODEntry(f.PropertyMap[path]);
                }
            }
            catch (Exception)
            {

            }

            string helpTextKeyWordLink = string.Empty;

            // KeywordIndex makes ShowHelp look up helpTextKeyWord in the help file's keyword
            // index.
            System.Windows.Forms.HelpNavigator helpNavigator = System.Windows.Forms.HelpNavigator.KeywordIndex;

            if (oDEntry != null)
            {
                helpTextKeyWordLink = oDEntry.ID;
            }

            if (!string.IsNullOrEmpty(helpTextKeyWordLink))
            {
                string myPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                string helpTextKeyWord = string.Empty;

                string filepath = myPath + @"\Version\DBKeyWords.xml";

                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops Load from fetching external DTDs or entities that the
                // keyword file references.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filepath);
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("//KeyWordList/KeyWord");
                // The loop does not stop at the first match, so if several KeyWord elements share
                // the ID the last one wins. If none matches, the keyword stays empty.
                foreach (XmlElement xmlElement in xmlNodeList)
                {
                    if (xmlElement.GetAttribute("ID") == helpTextKeyWordLink)
                    {
                        // Only the exact "it-IT" culture picks KeyIt. A null Culture converts to
                        // an empty string and falls through to KeyEn, as do other Italian cultures
                        // such as "it-CH".
                        if (System.Convert.ToString(Properties.Resources.Culture) == "it-IT")
                            helpTextKeyWord = xmlElement.GetAttribute("KeyIt");
                        else
                            helpTextKeyWord = xmlElement.GetAttribute("KeyEn");
                    }
                }

                System.Windows.Forms.Help.ShowHelp(null, GetChmFilename(), helpNavigator, helpTextKeyWord);
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, GetChmFilename());
            }
        }

        /// <summary>
        /// Uses the same exact "it-IT" test as the keyword lookup, so the help file's language
        /// always matches the chosen keyword attribute.
        /// </summary>
        private static string GetChmFilename()
        {
            string chmName = string.Empty;

            if (System.Convert.ToString(Properties.Resources.Culture) == "it-IT")
            {
                chmName = @"Dx2020GUI_IT.chm";
            }
            else
            {
                chmName = @"Dx2020GUI_EN.chm";
            }
            return chmName;
        }
        /// <summary>
        /// Performs the same keyword lookup as Executed for an ID supplied by the caller. A null or
        /// empty ID opens the help file without a keyword.
        /// </summary>
        public void CallHelpByKeyWord(string ID)
        {
            System.Windows.Forms.HelpNavigator helpNavigator = System.Windows.Forms.HelpNavigator.KeywordIndex;

            if (!string.IsNullOrEmpty(ID))
            {
                string myPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                string helpTextKeyWord = string.Empty;
                string filepath = myPath + @"\Version\DBKeyWords.xml";

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filepath);
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("//KeyWordList/KeyWord");
                foreach (XmlElement xmlElement in xmlNodeList)
                {
                    if (xmlElement.GetAttribute("ID") == ID)
                    {
                        if (System.Convert.ToString(Properties.Resources.Culture) == "it-IT")
                            helpTextKeyWord = xmlElement.GetAttribute("KeyIt");
                        else
                            helpTextKeyWord = xmlElement.GetAttribute("KeyEn");
                    }
                }

                System.Windows.Forms.Help.ShowHelp(null, GetChmFilename(), helpNavigator, helpTextKeyWord);
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, GetChmFilename());
            }
        }
    }
}
