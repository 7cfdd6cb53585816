/*
 * Turns a text box into a hotkey recorder. On focus it saves the current text and shows a prompt
 * resource. Each key press except Tab is swallowed, turned into a gesture by ProcessKey and
 * written out by UpdateKeyText as modifier resource strings followed by the key name. If building
 * the gesture fails, or focus leaves while the prompt or the saved text is still showing, the
 * saved text comes back. The handlers share _hotkeyKey, Gesture, Modifiers and backupText.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ServiceLibrary;
using System.ComponentModel;

namespace GfxUIMetro.Options
{
    public class HotKeyTextBox : TextBox
    {
        private Key _hotkeyKey;
        private KeyGesture Gesture;
        private ModifierKeys Modifiers;
        public Key KeyCode { get { return keyCode; } set { keyCode = value; } }
        private Key keyCode;
        /// <summary>
        /// Text from before the box got focus, restored when no hotkey was recorded or when a key
        /// press fails.
        /// </summary>
        private String backupText;

            public HotKeyTextBox()
        {
            this.PreviewKeyDown += new KeyEventHandler(HotKeyTextBox_PreviewKeyDown);

            this.GotKeyboardFocus += new
            System.Windows.Input.KeyboardFocusChangedEventHandler(HotKeyTextBox_GotKeyboardFocus);

            this.LostKeyboardFocus += new
            System.Windows.Input.KeyboardFocusChangedEventHandler(HotKeyTextBox_LostKeyboardFocus);

            // Under the Arabic and Hebrew UI cultures, the shortcut still reads left to right but
            // is right-aligned.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "ar-SA" || System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "he-IL")
            {
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                TextAlignment = System.Windows.TextAlignment.Right;
            }
        }

        void HotKeyTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Pressing only Shift, Ctrl or Alt leaves the prompt in place, so this branch also
            // undoes a modifier-only attempt.
            if (this.Text.CompareTo(ServiceLibrary.Utils.LoadResource("HotkeyEnter")) == 0 || this.Text.Equals(backupText))
            {
                this.Text = backupText;
                MainWindow.SetDefaultStyle(e);
            }

        }

        void HotKeyTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The text must be saved before the prompt replaces it, or the prompt itself would be
            // saved and later restored.
            backupText = this.Text;
            Text = ServiceLibrary.Utils.LoadResource("HotkeyEnter");
        }

        void HotKeyTextBox_KeyUp(object sender, KeyEventArgs e)
        {

        }

        void HotKeyTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool procRes = true;
            // Tab returns before Handled is set, so keyboard focus can still move on.
            if (e.Key == Key.Tab) return;


            // Marking the event handled keeps the TextBox from inserting the typed character.
            e.Handled = true;

            // Auto-repeat from a held key is ignored, so the same combination is not processed
            // again.
            if (e.IsRepeat)
            {
                return;
            }

            Key k = e.Key;
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey; for
            // example, Alt+F4 arrives as System with SystemKey F4.
            if (k == Key.System)
            {
                k = e.SystemKey;
            }
            // The modifiers are read before ProcessKey, which may reset them to None for
            // unsupported keys.
            Modifiers = Keyboard.Modifiers;
            procRes = ProcessKey(k);

            if (procRes)
            {
                UpdateKeyText();
            }
            else
            {
                Text = backupText;
                MainWindow.SetErrorMessage(e);
            }
        }

        /// <summary>
        /// Sorts the key into modifiers, supported hotkey keys or anything else. It returns false
        /// only when building the KeyGesture throws.
        /// </summary>
        private bool ProcessKey(Key K)
        {
            bool procRes = true;
            // This range covers the six Shift, Ctrl and Alt keys, which are contiguous in the Key
            // enum. A modifier alone clears the stored key, so UpdateKeyText leaves the text
            // alone.
            if ((K >= Key.LeftShift && K <= Key.RightAlt))
            {
                _hotkeyKey = Key.None;
            }
            else if ((K >= Key.A && K <= Key.Z) || (K >= Key.F1 && K <= Key.F12) || (K >= Key.NumPad0 && K <= Key.NumPad9) ||
                 (K >= Key.D0 && K <= Key.D9) || (K == Key.Up ||
                 K == Key.Left || K == Key.Right || K == Key.Down))
            {
                _hotkeyKey = K;
                try
                {
                    try
                    {
                        // If the key is rejected together with the current modifiers, the inner
                        // catch retries with the key alone. If that also fails, the outer handlers
                        // mark the press as failed.
                        Gesture = new KeyGesture(K, System.Windows.Input.Keyboard.Modifiers);
                    }
                    catch (NotSupportedException)
                    {
                        Gesture = new KeyGesture(K);
                    }
                }
                catch (NotSupportedException)
                {
                    procRes = false;
                }
                catch (System.ComponentModel.InvalidEnumArgumentException)
                {
                    procRes = false;
                }
                catch (Exception)
                {
                    procRes = false;
                }
            }
            else
            {
                // Unsupported keys clear the key and modifiers, so UpdateKeyText leaves the
                // current text unchanged.
                Gesture = new KeyGesture(Key.None);
                _hotkeyKey = Key.None;
                Modifiers = ModifierKeys.None;
            }
            return procRes;
        }

        /// <summary>
        /// Maps digit keys to display text: NumPad5 becomes "Num 5" and D5 becomes "5". Other keys
        /// keep their enum name.
        /// </summary>
        private String GetConvertedNumberValue(Key key)
        {
            String strkey = key.ToString();
            switch (key)
            {
                case Key.NumPad0: strkey = "Num 0"; break;
                case Key.NumPad1: strkey = "Num 1"; break;
                case Key.NumPad2: strkey = "Num 2"; break;
                case Key.NumPad3: strkey = "Num 3"; break;
                case Key.NumPad4: strkey = "Num 4"; break;
                case Key.NumPad5: strkey = "Num 5"; break;
                case Key.NumPad6: strkey = "Num 6"; break;
                case Key.NumPad7: strkey = "Num 7"; break;
                case Key.NumPad8: strkey = "Num 8"; break;
                case Key.NumPad9: strkey = "Num 9"; break;
                case Key.D0: strkey = "0"; break;
                case Key.D1: strkey = "1"; break;
                case Key.D2: strkey = "2"; break;
                case Key.D3: strkey = "3"; break;
                case Key.D4: strkey = "4"; break;
                case Key.D5: strkey = "5"; break;
                case Key.D6: strkey = "6"; break;
                case Key.D7: strkey = "7"; break;
                case Key.D8: strkey = "8"; break;
                case Key.D9: strkey = "9"; break;
            }

            return strkey;
        }

        private void UpdateKeyText()
        {
            KeyGestureConverter kgc = new KeyGestureConverter();

            if (kgc.ConvertToString(this.Gesture) == "" && _hotkeyKey == 0 && Modifiers == 0
                && this.IsFocused)
            {
                return;
            }


            if (_hotkeyKey == Key.Snapshot)
            {
                Text += "PrintScreen";
                return;
            }


            if (_hotkeyKey != Key.None)
            {
                String strkey = _hotkeyKey.ToString();
                if ((_hotkeyKey >= Key.D0 && _hotkeyKey <= Key.D9) || (_hotkeyKey >= Key.NumPad0 && _hotkeyKey <= Key.NumPad9))
                {
                    strkey = GetConvertedNumberValue(_hotkeyKey);
                }

                String Control = ServiceLibrary.Utils.LoadResource("HotkeyModifierControlKey");
                String Shift = ServiceLibrary.Utils.LoadResource("HotkeyModifierShiftKey");
                String Alt = ServiceLibrary.Utils.LoadResource("HotkeyModifierAltKey");

                // The text is rebuilt from empty in a fixed order: Control, then Shift, then Alt,
                // then the key. For example, Ctrl+Shift+F5 gives the Control resource, then the
                // Shift resource, then "F5", joined with nothing added between them.
                Text = String.Empty;

                if ((Modifiers & ModifierKeys.Control) != 0)
                {
                    Text = Control;
                }


                if ((Modifiers & ModifierKeys.Shift) != 0)
                {
                    Text += Shift;
                }

                if ((Modifiers & ModifierKeys.Alt) != 0)
                {
                    Text += Alt;
                }

                Text += strkey;

            }


        }
    }
}
