// Stand-in for WPF's PresentationCore, which Mono lacks: only Keyboard.Modifiers, read from Windows Forms.
using System.Windows.Forms;

namespace System.Windows.Input
{
    public static class Keyboard
    {
        /// <summary>
        /// Unlike WPF, this never reports ModifierKeys.Windows while a Windows key is held.
        /// </summary>
        public static ModifierKeys Modifiers
        {
            get
            {
                Keys enmKeys = Control.ModifierKeys;
                ModifierKeys enmModifiers = ModifierKeys.None;
                if ((enmKeys & Keys.Control) != 0)
                    enmModifiers |= ModifierKeys.Control;
                if ((enmKeys & Keys.Alt) != 0)
                    enmModifiers |= ModifierKeys.Alt;
                if ((enmKeys & Keys.Shift) != 0)
                    enmModifiers |= ModifierKeys.Shift;
                return enmModifiers;
            }
        }
    }
}
