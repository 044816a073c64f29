// Stand-in for WPF's System.Windows.Input Keyboard, Key, Mouse and MouseButtonState (PresentationCore,
// which Mono lacks), with the members src/Form1.DatasetEditorAndPFileToolbox.cs, src/Form1.UserActions.cs and src/VariablesConfigSelection.cs
// use. No package does this: the key and left-button state is tracked from the WinForms messages of the
// UI thread through an IMessageFilter (Application.AddMessageFilter).
using System.Collections.Generic;
using System.Windows.Forms;

namespace System.Windows.Input
{
    /// <summary>
    /// The keys the program asks about.
    /// </summary>
    public enum Key
    {
        None,
        Return,
        Escape,
        Up,
        Right,
        Down
    }

    /// <summary>
    /// Whether a mouse button is held.
    /// </summary>
    public enum MouseButtonState
    {
        Released,
        Pressed
    }

    /// <summary>
    /// The live keyboard state.
    /// </summary>
    public static class Keyboard
    {
        /// <summary>
        /// True while the key is held, as last seen in the UI thread's key messages.
        /// </summary>
        /// <param name="_key">The key.</param>
        public static bool IsKeyDown(Key _key)
        {
            return InputStateFilter.IsKeyDown(_key);
        }
    }

    /// <summary>
    /// The live mouse state.
    /// </summary>
    public static class Mouse
    {
        /// <summary>
        /// The left button, as last seen in the UI thread's mouse messages.
        /// </summary>
        public static MouseButtonState LeftButton
        {
            get { return InputStateFilter.LeftButtonDown ? MouseButtonState.Pressed : MouseButtonState.Released; }
        }
    }

    /// <summary>
    /// Records key and left-button state from the messages of the thread it is registered on. It
    /// registers itself on the thread of the first caller (EnsureRegistered, called by the MetroForm
    /// stand-in's constructor, or else the first UI event handler that asks).
    /// </summary>
    internal sealed class InputStateFilter : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        private static readonly object _lock = new object();
        private static readonly HashSet<Key> _keysDown = new HashSet<Key>();
        private static bool _leftButtonDown;
        private static bool _registered;

        /// <summary>
        /// Registers the filter on the calling thread unless it is registered already, so that
        /// keys pressed before the first query are seen too. Call it on the UI thread.
        /// </summary>
        internal static void EnsureRegistered()
        {
            lock (_lock)
            {
                if (!_registered)
                {
                    Application.AddMessageFilter(new InputStateFilter());
                    _registered = true;
                }
            }
        }

        /// <summary>
        /// True while the key is held.
        /// </summary>
        internal static bool IsKeyDown(Key _key)
        {
            EnsureRegistered();
            lock (_lock)
            {
                return _keysDown.Contains(_key);
            }
        }

        /// <summary>
        /// True while the left button is held.
        /// </summary>
        internal static bool LeftButtonDown
        {
            get
            {
                EnsureRegistered();
                lock (_lock)
                {
                    return _leftButtonDown;
                }
            }
        }

        /// <summary>
        /// Notes key and left-button messages; lets every message through.
        /// </summary>
        public bool PreFilterMessage(ref Message _m)
        {
            switch (_m.Msg)
            {
                case WM_KEYDOWN:
                case WM_SYSKEYDOWN:
                case WM_KEYUP:
                case WM_SYSKEYUP:
                    var key = FromKeys((Keys)((int)(long)_m.WParam & (int)Keys.KeyCode));
                    if (key != Key.None)
                    {
                        lock (_lock)
                        {
                            if (_m.Msg == WM_KEYDOWN || _m.Msg == WM_SYSKEYDOWN)
                            {
                                _keysDown.Add(key);
                            }
                            else
                            {
                                _keysDown.Remove(key);
                            }
                        }
                    }
                    break;
                case WM_LBUTTONDOWN:
                case WM_LBUTTONUP:
                    lock (_lock)
                    {
                        _leftButtonDown = _m.Msg == WM_LBUTTONDOWN;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Maps a WinForms key code (the virtual-key code) to a Key; None for keys not asked about.
        /// </summary>
        private static Key FromKeys(Keys _keyCode)
        {
            switch (_keyCode)
            {
                case Keys.Return: return Key.Return;
                case Keys.Escape: return Key.Escape;
                case Keys.Up: return Key.Up;
                case Keys.Right: return Key.Right;
                case Keys.Down: return Key.Down;
                default: return Key.None;
            }
        }
    }
}
