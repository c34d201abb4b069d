/*
 * Turns each line typed into the terminal into a read or write command, runs it through the view
 * model's TerminalCommand, and prints the result or error before a new prompt. When the data
 * context becomes a TerminalViewModel with at least one axis, a property observer watches
 * SelectedAxis, and each change rebuilds the parameter-name list from that axis's object
 * dictionary and puts the axis name in the prompt. Ctrl+Space takes the text after the prompt on
 * the last line and selects it. It then opens a context menu of names that start with that text,
 * and picking one replaces the selection.
 */
using Valrolor.DriveManager.ViewModel;
using Valrolor.IO.CANopen;
using Valrolor.UI.Terminal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.Controls
{
    /// <summary>
    /// Interaction logic for WpfTerminal.xaml
    /// </summary>
    public partial class WpfTerminal : UserControl
    {
        /// <summary>
        /// Replaced whenever a view model with axes is set; it calls UpdateSource each time
        /// SelectedAxis changes.
        /// </summary>
        PropertyObserver<TerminalViewModel> _observer;
        /// <summary>
        /// IDs of the current axis's parameters in dictionary order, rebuilt by SetResources and
        /// searched by CreateSuggestMenu.
        /// </summary>
        LinkedList<string> _parametersNames = new LinkedList<string>();
        public WpfTerminal()
        {
            InitializeComponent();
            this.terminal1.CommandEntered += new EventHandler<Terminal.CommandEventArgs>(this.terminal1_CommandEntered);
            this.terminal1.PreviewKeyDown += new KeyEventHandler(this.terminal1_PreviewKeyDown);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(WpfTerminal_DataContextChanged);
            terminal1.Clear();
            // The resource text holds literal backslash-n pairs, which are turned into real line
            // breaks so the welcome text spans several lines.
            terminal1.WelcomeText = Valrolor.DriveManager.Resources.UIStrings.terminalInfo.Replace("\\n", "\n");
            // Default prompt until an axis is known; GetTextAtPrompt cuts the current line by this
            // prompt's length, so prompt and line must agree.
            terminal1.Prompt = ">>  ";
        }
        private void terminal1_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Modifiers must equal Control exactly, so Ctrl+Shift+Space does nothing; marking the
            // key handled keeps the space out of the text.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Space)
            {
                CreateSuggestMenu();
                e.Handled = true;
            }
        }
        private void terminal1_CommandEntered(object sender, Terminal.CommandEventArgs e)
        {
            // Without a TerminalViewModel the input is ignored and only a new prompt is printed.
            if (this.DataContext is TerminalViewModel)
            {
                TerminalViewModel viewModel = this.DataContext as TerminalViewModel;
                Command command = new Command();
                command.name = e.Command.Name;
                // The argument count picks the command: "Speed" has none and becomes a read,
                // "Speed 100" has one and becomes a write of "100", and two or more are rejected.
                if (e.Command.Args.Count() > 1)
                {
                    terminal1.Text += "Invalid arguments";
                    terminal1.InsertNewPrompt();
                    return;
                }
                else if (e.Command.Args.Count() == 1)
                {
                    command.type = CommandType.WRITE_COMMAND;
                    command.arg0 = e.Command.Args[0];
                }
                else
                {
                    command.type = CommandType.READ_COMMAND;
                }
                // Result, errorMessage and readValue are read back from this same object
                // afterwards, so Execute is expected to fill them in.
                viewModel.TerminalCommand.Execute(command);
                if (command.result == false)
                {
                    terminal1.Text += command.errorMessage;
                }
                else if (command.type == CommandType.WRITE_COMMAND)
                {
                    terminal1.Text += "Object " + command.name + " written successfully";
                }
                else if (command.type == CommandType.READ_COMMAND)
                {
                    // A null readValue prints the name followed by a space only.
                    terminal1.Text += command.name + " " + command.readValue?.ToString();
                }
            }
            // Reached on every path except the invalid-arguments return, which inserts its own
            // prompt.
            terminal1.InsertNewPrompt();
        }

        private void WpfTerminal_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is TerminalViewModel)
            {
                TerminalViewModel viewModel = this.DataContext as TerminalViewModel;
                // UpdateSource dereferences SelectedAxis, so observing starts only when at least
                // one axis exists; otherwise the default prompt stays.
                if (viewModel.AxisList.Count > 0)
                {
                    _observer = new PropertyObserver<TerminalViewModel>(viewModel);
                    _observer.RegisterHandler(n => n.SelectedAxis, UpdateSource);
                    // Called directly once so the names and prompt match the axis already
                    // selected, since the observer reacts only to later changes.
                    UpdateSource(viewModel);
                }
            }
        }
        private void UpdateSource(TerminalViewModel viewModel)
        {
            SetResources(viewModel.SelectedAxis.OD);
            // Example: axis "Axis1" gives the 10-character prompt "Axis1 >>  ", which
            // GetTextAtPrompt then strips.
            terminal1.Prompt = viewModel.SelectedAxis.AxisName + " >>  ";
        }

         /// <summary>
         /// A variable entry adds its own ID; any other entry adds only the IDs of its sub-entries,
         /// not its own.
         /// </summary>
         public void SetResources(ObjectDictionary od)
        {
            _parametersNames.Clear();
            foreach (ODEntry odEntry in od.GetObjectList())
            {
                if (odEntry.isVariable() == true)
                {
                    string fullName = odEntry.ID;
                    _parametersNames.AddLast(fullName);
                }
                else
                {
                    foreach(ODSubEntry subEntry in odEntry.subNodes)
                    {
                        string fullName = subEntry.ID;
                        _parametersNames.AddLast(fullName);
                    }
                }
            }
        }
        private string GetTextAtPrompt()
        {
            // Example: prompt "Axis1 >>  " and last line "Axis1 >>  spe" give "spe".
            string line = GetCurrentLine();
            if (!line.StartsWith(terminal1.Prompt, StringComparison.Ordinal))
                return "";
            return line.Substring(terminal1.Prompt.Length);
        }
        private string GetCurrentLine()
        {
            // With no lines there is no prompt text, so the caller sees an empty string.
            if (terminal1.LineCount > 0)
                return terminal1.GetLineText(terminal1.LineCount - 1);
            return "";
        }
        private void CreateSuggestMenu()
        {
            string textPrompt = GetTextAtPrompt();
            // Selects the typed text at the end of Text so a chosen menu item replaces it; e.g.
            // Text length 50 and "SPE" give start 47, length 3.
            terminal1.SelectionStart = terminal1.Text.Length - textPrompt.Length;
            terminal1.SelectionLength = textPrompt.Length;

            if (textPrompt != "")
            {
                // Upper-casing both sides makes the match case-insensitive, and IndexOf returning
                // 0 means the name starts with the typed text.
                textPrompt = textPrompt.ToUpper();
                //ContextMenu
                terminal1.ContextMenu = new ContextMenu();
                // Each press assigns a new menu to the terminal, so items from earlier suggestions
                // are dropped.
                foreach (string parameter in _parametersNames)
                {
                    if (parameter.ToUpper().IndexOf(textPrompt) == 0)
                    {
                        MenuItem item = new MenuItem();
                        item.Header = parameter;
                        item.Click += new RoutedEventHandler(ContextMenuItem_Click);
                        terminal1.ContextMenu.Items.Add(item);

                    }
                }
                // The size is fixed whatever the number of matches, and the menu opens even when
                // nothing matched.
                terminal1.ContextMenu.Height = 150;
                terminal1.ContextMenu.Width = 200;
                terminal1.ContextMenu.IsOpen = true;
                terminal1.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                terminal1.ContextMenu.PlacementTarget = terminal1;
                // The menu is anchored at the last character's rectangle, moved 10 units down so
                // it appears below the typed text.
                Rect rc = terminal1.GetRectFromCharacterIndex(terminal1.Text.Count() - 1);
                rc.Y += 10;
                terminal1.ContextMenu.PlacementRectangle = rc;
            }
        }
        private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            string headerText = (string)((MenuItem)sender).Header;
            // Replaces the prefix selected in CreateSuggestMenu with the full name, then moves the
            // caret to the end.
            terminal1.SelectedText = headerText;
            terminal1.SelectionStart = terminal1.Text.Length;
        }
    }
}
