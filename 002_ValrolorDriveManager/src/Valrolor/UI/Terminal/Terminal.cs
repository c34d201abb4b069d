/*
 * Console-like text box: it shows a welcome text and a prompt, and when Enter is pressed it takes
 * what was typed after the prompt on the last line, moves to a new line and raises CommandEntered
 * with the parsed command. Whoever handles the event prints its answer and calls InsertNewPrompt.
 * Text before the current prompt can't be edited.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Valrolor.UI.Terminal.Model;

namespace Valrolor.UI.Terminal
{
    public class Terminal : TextBox
    {
        public class CommandEventArgs : EventArgs
        {
            public ParsedCommand Command { get; private set; }

            public CommandEventArgs(ParsedCommand command)
            {
                Command = command;
            }
        }

        public event EventHandler<CommandEventArgs> CommandEntered;

        private string prompt = "> ";
        /// <summary>
        /// Start in Text of the text typed after the last prompt.
        /// </summary>
        private int inputStart;

        public string WelcomeText { get; set; }

        /// <summary>
        /// A new prompt replaces the old one when nothing has been typed after it yet.
        /// </summary>
        public string Prompt
        {
            get { return prompt; }
            set
            {
                string newPrompt = value ?? "";
                if (Text.Length > 0 && inputStart == Text.Length && Text.EndsWith(prompt, StringComparison.Ordinal))
                {
                    Text = Text.Substring(0, Text.Length - prompt.Length) + newPrompt;
                    inputStart = Text.Length;
                    CaretIndex = Text.Length;
                }
                prompt = newPrompt;
            }
        }

        public Terminal()
        {
            AcceptsReturn = false;
            AcceptsTab = false;
            TextWrapping = TextWrapping.Wrap;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            FontFamily = new FontFamily("Consolas");
            Loaded += Terminal_Loaded;
        }

        private void Terminal_Loaded(object sender, RoutedEventArgs e)
        {
            if (Text.Length == 0)
            {
                Text = WelcomeText ?? "";
                InsertNewPrompt();
            }
        }

        /// <summary>
        /// Starts a new line, unless the text already ends with one, and writes the prompt there.
        /// </summary>
        public void InsertNewPrompt()
        {
            if (Text.Length > 0 && !Text.EndsWith("\n", StringComparison.Ordinal))
            {
                Text += "\n";
            }
            Text += prompt;
            inputStart = Text.Length;
            CaretIndex = Text.Length;
            ScrollToEnd();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                e.Handled = true;
                string line = inputStart <= Text.Length ? Text.Substring(inputStart) : "";
                Text += "\n";
                inputStart = Text.Length;
                CaretIndex = Text.Length;
                ParsedCommand command = ParsedCommand.Parse(line);
                EventHandler<CommandEventArgs> handler = CommandEntered;
                if (command == null || handler == null)
                {
                    InsertNewPrompt();
                    return;
                }
                handler(this, new CommandEventArgs(command));
            }
            else if (e.Key == Key.Back && SelectionLength == 0 && CaretIndex <= inputStart)
            {
                e.Handled = true;
            }
            else if ((e.Key == Key.Back || e.Key == Key.Delete) && SelectionStart < inputStart)
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (SelectionStart < inputStart)
            {
                SelectionLength = 0;
                CaretIndex = Text.Length;
            }
            base.OnPreviewTextInput(e);
        }
    }
}
