/*
 * Text box that keeps user edits local and pushes its text to the bound source only on Enter or on
 * losing keyboard focus. _oldText holds the last text known to match the source, and every text
 * change compares against it to set Synchronized. When the source updates the box (TargetUpdated,
 * raised only if the binding sets NotifyOnTargetUpdated), the new text is recorded and the caret
 * moves to the end. Before each push, the current text is saved so the box counts as synchronized.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;



namespace Valrolor.DriveManager.Controls
{
    public class CommandTextBox : TextBox
    {
        
        /// <summary>
        /// Starts empty, so any initial text counts as unsynchronized until the source updates the
        /// box or the text is pushed.
        /// </summary>
        private string _oldText = string.Empty;

        /// <summary>
        /// Registered without metadata, so the default is false; the constructor sets it to true.
        /// </summary>
        public static readonly DependencyProperty SynchronizedProperty =   DependencyProperty.Register("Synchronized", typeof(bool), typeof(CommandTextBox)); 

        public CommandTextBox()
        {
            Synchronized = true;
            this.KeyDown += new KeyEventHandler(CommandTextBox_KeyDown);
            this.TextChanged += new TextChangedEventHandler(OnTextChanged);
            this.TargetUpdated += new EventHandler<DataTransferEventArgs>(CommandTextBox_TargetUpdated);
            this.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(CommandTextBox_LostKeyboardFocus);

        }

        void CommandTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var bindingExpression = GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                // Text failing validation is not pushed, and unchanged text is not pushed again.
                if (!bindingExpression.HasError && !Synchronized)
                {
                    SaveCurrentText();
                    bindingExpression.UpdateSource();
                }
            }
        }

        void CommandTextBox_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            SaveCurrentText();
            // Same as Text.Length: the caret goes after the last character with nothing selected.
            SelectionStart = this.Text.ToCharArray().Length;
            this.SelectionLength = 0;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var bindingExpression = GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                // Runs validation on each edit so errors show while typing without writing to the
                // source.
                bindingExpression.ValidateWithoutUpdate();
            }
            if (_oldText != Text)
            {
                Synchronized = false;
            }
            else
            {
                Synchronized = true;
            }
        }

        public bool Synchronized
        {
            get { return (bool)GetValue(SynchronizedProperty); }
            set { SetValue(SynchronizedProperty, value); }
        }

        private void SaveCurrentText()
        {
            _oldText = this.Text;
            Synchronized = true;
        }

        private void CommandTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var bindingExpression = GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                {
                    // Unlike the focus-loss path, this does not check for a validation error
                    // before pushing.
                    if (!Synchronized)
                    {
                        SaveCurrentText();
                        bindingExpression.UpdateSource();
                    }
                }
            }
        }
    }
}
