using System.Windows.Forms;

namespace SysFramework.Tools
{
    public enum Choice
    {
        OK = MessageBoxButtons.OK
    }

    public enum IconType
    {
        Warning = MessageBoxIcon.Warning
    }

    public static class SysUtil
    {
        /// <summary>
        /// Shows a message box with this title, text, buttons and icon, and returns the user's answer.
        /// </summary>
        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage, Choice p_enmChoice, IconType p_enmIcon)
        {
            return MessageBox.Show(p_strMessage, p_strTitle, (MessageBoxButtons)p_enmChoice, (MessageBoxIcon)p_enmIcon);
        }
    }
}
