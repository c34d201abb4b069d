/*
 * Text boxes that write their text to the bound source only when the user commits it, by pressing
 * Enter or leaving the box, and only if it differs from the text last sent or received. The
 * Synchronized flag records whether Text still equals that saved text. TextChanged sets or clears
 * the flag, and SaveCurrentText resets the saved text before each source update.
 * ClickSelectTextBox adds select-all on focus and on double-click.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace BootLoaderCAN.Controls
{
    public class CommandTextBox : TextBox
    {

        public static readonly DependencyProperty SynchronizedProperty = DependencyProperty.Register(
            "Synchronized",
            typeof(bool),
            typeof(CommandTextBox));

        public bool Synchronized
        {
            get { return (bool)this.GetValue(SynchronizedProperty); }
            set { this.SetValue(SynchronizedProperty, value); }
        }

        /// <summary>
        /// Baseline for Synchronized: the text last sent to or received from the source.
        /// </summary>
        string _oldText = string.Empty;

        #region Constructors

        public CommandTextBox() : base()
        {
            this.Synchronized = true;
            this.KeyDown += new KeyEventHandler(CommandTextBox_KeyDown);
            this.TextChanged +=new TextChangedEventHandler(OnTextChanged);
            this.TargetUpdated += new EventHandler<DataTransferEventArgs>(CommandTextBox_TargetUpdated);
            this.LostKeyboardFocus +=new KeyboardFocusChangedEventHandler(CommandTextBox_LostKeyboardFocus);
        }

        /// <summary>
        /// Commits on focus loss unless the binding reports a validation error, so an invalid value
        /// is not sent.
        /// </summary>
        void CommandTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BindingExpression bindingExpression = this.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                if (!bindingExpression.HasError)
                {
                    if (!this.Synchronized)
                    {
                        this.SaveCurrentText();
                        bindingExpression.UpdateSource();// here is sending
                    }
                }
            }
        }

        /// <summary>
        /// WPF raises TargetUpdated only for bindings with NotifyOnTargetUpdated set; a value from
        /// the source becomes the new baseline, and the caret moves to the end.
        /// </summary>
        void CommandTextBox_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            this.SaveCurrentText();
            this.SelectionStart = this.Text.ToCharArray().Length;
            this.SelectionLength = 0;
        }
        #endregion


        /// <summary>
        /// Runs the validation rules on each change without writing to the source. Typing back to
        /// the saved text marks the box synchronized again, so no update is sent for it.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            BindingExpression bindingExpression = this.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
                bindingExpression.ValidateWithoutUpdate();
            if (this._oldText != this.Text)
                this.Synchronized = false;
            else
                this.Synchronized = true;
        }

        private void SaveCurrentText()
        {
            this._oldText = this.Text;
            this.Synchronized = true;
        }

        /// <summary>
        /// Enter commits only text that is not yet synchronized, so pressing it twice sends once.
        /// </summary>
        void CommandTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                BindingExpression bindingExpression = this.GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null && !this.Synchronized)
                {
                    this.SaveCurrentText();
                    bindingExpression.UpdateSource();		// here is sending
                }
            }
        }
    }

    /// <summary>
    /// A text box that automatically focuses and selects all the text when

    /// clicked.
    /// </summary>
    public class ClickSelectTextBox : CommandTextBox
    {
        public ClickSelectTextBox()
        {
            // Passing true makes these handlers run even after the base TextBox has marked the
            // events handled.
            this.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            this.AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
            this.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText), true);
        }

        /// <summary>
        /// Climbs from the clicked element, which may be inside the box's template, up to the
        /// owning TextBox. The first click into an unfocused box gives it focus and is marked
        /// handled, so the mouse-down does not move the caret and undo the select-all made on
        /// focus.
        /// </summary>
        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the TextBox
            DependencyObject parent = e.OriginalSource as UIElement;
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var textBox = (TextBox)parent;
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focused, give it the focus and

                    // stop further processing of this click event.
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
                textBox.SelectAll();
        }
    }
}
