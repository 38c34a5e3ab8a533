/*
 * Drives LicenseActivationForm through its named controls. Keys are pressed by calling the
 * protected OnKeyDown through reflection, and a click's alert is read from the open alert form's
 * private msgbox_text field. Validate runs the WPF dispatcher queue as Program's Idle handler
 * does. Meanwhile a timer catches and closes the alert form. The settings checks reread the
 * configuration file from disk.
 */
using System;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Reflection;
using System.Security.Claims;
using System.Windows.Forms;
using TORTEZA.NSFReader;
using ZenroTra;
using ZenroTra.View;
using Xunit;

namespace Tests
{
    public class LicenseActivationFormTests
    {
        [Fact]
        public void OpensWithBackgroundAndItsBoxTakesNoTypedLetters()
        {
            using (LicenseActivationForm objForm = new LicenseActivationForm())
            {
                Assert.NotNull(objForm.BackgroundImage);
                // The activation box suppresses a letter key but lets Backspace through.
                Assert.True(PressKey(objForm, Keys.V).SuppressKeyPress);
                Assert.False(PressKey(objForm, Keys.Back).SuppressKeyPress);
            }
        }

        [Fact]
        public void ValidateSavesOwnOrderButShowsTheServersRefusal()
        {
            string strLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenroTra.log");
            // Deleting the log means the final check sees only lines from this run; File.Delete
            // does nothing when the file is absent.
            File.Delete(strLog);
            Program.ConfigureLog();
            using (LicenseActivationForm objForm = new LicenseActivationForm())
            {
                objForm.Show();
                // Using ticks makes the order number differ on each run, so a value saved by an
                // earlier run cannot satisfy the checks.
                long lngOrderId = DateTime.UtcNow.Ticks;
                string strOwnCode = MakeCode(CustomerSettings.ProductID, lngOrderId);
                // An empty domain and a string that is not a token each produce no alert.
                Assert.Null(Validate(objForm, strOwnCode, ""));
                Assert.Null(Validate(objForm, "not a token", "example.org"));
                Assert.Equal("Invalid Activation Code", Validate(objForm, MakeCode("another product", lngOrderId + 10), "example.org"));
                // A code for another product is refused, and its order number (lngOrderId + 10) is
                // not saved.
                Assert.NotEqual((lngOrderId + 10).ToString(), SavedSetting("OrderID"));

                // The own product's code stores its three claims before the licence server's
                // refusal shows as the same alert: OrderID, OrderID + 1 and OrderID + 2.
                Assert.Equal("Invalid Activation Code", Validate(objForm, strOwnCode, "example.org"));
                Assert.Equal(lngOrderId.ToString(), SavedSetting("OrderID"));
                Assert.Equal((lngOrderId + 1).ToString(), SavedSetting("OrderDetailsID"));
                Assert.Equal((lngOrderId + 2).ToString(), SavedSetting("Certserialnumber"));
                Assert.False(objForm.IsDisposed);
            }
            // FileShare.ReadWrite is needed because the log appender still holds the file open.
            using (StreamReader objReader = new StreamReader(new FileStream(strLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("LicenseActivation->result exception: System.Net.WebException", objReader.ReadToEnd());
        }

        private static KeyEventArgs PressKey(Form p_objForm, Keys p_enmKey)
        {
            KeyEventArgs objArgs = new KeyEventArgs(p_enmKey);
            // The handlers set SuppressKeyPress on these args, which the caller reads back.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p_objForm.Controls.Find("txt_ActivationCode", true)[0], new object[] { objArgs });
            return objArgs;
        }

        private static string MakeCode(string p_strProductId, long p_lngOrderId)
        {
            // The token is unsigned, and it sets orderDetailsId and certserialnumber to orderId +
            // 1 and orderId + 2, the values that the settings checks expect.
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] { new Claim("productId", p_strProductId), new Claim("orderId", p_lngOrderId.ToString()), new Claim("orderDetailsId", (p_lngOrderId + 1).ToString()), new Claim("certserialnumber", (p_lngOrderId + 2).ToString()) }));
        }

        /// <summary>
        /// Clicks Validate with these texts, runs the alerts the click queued as the program does, and returns the alert's text, or null when none showed.
        /// </summary>
        private static string Validate(Form p_objForm, string p_strCode, string p_strDomain)
        {
            p_objForm.Controls.Find("txt_ActivationCode", true)[0].Text = p_strCode;
            p_objForm.Controls.Find("txt_domainName", true)[0].Text = p_strDomain;
            ((Button)p_objForm.Controls.Find("btn_ValidateCode", true)[0]).PerformClick();

            string strAlert = null;
            Timer objTimer = new Timer { Interval = 50 };
            // The timer ticks while RunDispatcherQueue pumps messages, every 50 ms. It picks a
            // form with the program's title other than the main form, reads its text and closes
            // it.
            objTimer.Tick += delegate
            {
                foreach (Form objOpen in Application.OpenForms)
                    if (objOpen != p_objForm && objOpen.Text == MessageClass.strAppName)
                    {
                        strAlert = (string)objOpen.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objOpen);
                        objOpen.Close();
                        return;
                    }
            };
            objTimer.Start();
            // This returns once the queued work has run, so strAlert stays null if no alert form
            // opened.
            Program.RunDispatcherQueue();
            objTimer.Dispose();
            return strAlert;
        }

        private static string SavedSetting(string p_strKey)
        {
            // This opens the file anew instead of using CustomerSettings' cached copy, so only
            // values written by SaveChanges show.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[p_strKey].Value;
        }
    }
}
