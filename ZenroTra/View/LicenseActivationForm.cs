/*
 * Implements a license activation dialog: the user pastes an activation code and enters a domain
 * name, then presses Validate. The click handler first parses the code as a JWT and checks its
 * productId claim against the configured product, storing the order ids on a match. It then posts
 * the code to the license service and, on a non-null reply, stores the code and domain and closes.
 * Alerts are queued through the current thread's dispatcher, and failures are written to the
 * shared log.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using TORTEZA.NSFReader;
using SysFramework.Tools;
using Application = System.Windows.Application;

namespace ZenroTra.View
{
    public class LicenseActivationForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static logger shared by every instance; it logs under the "MainForm" name, not this
        /// form's.
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("MainForm");
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txt_ActivationCode;
        private System.Windows.Forms.Button btn_ValidateCode;
        private System.Windows.Forms.LinkLabel lbl_GetCode;
        private System.Windows.Forms.GroupBox grp_txtActivation;
        private System.Windows.Forms.TextBox txt_domainName;
        private System.Windows.Forms.GroupBox grp_txtDomainName;
        #region Constructors
        public LicenseActivationForm()
        {
            // Stays null unless something assigns it, so Dispose skips it and only the base form
            // is disposed.
            components = null;
            InitializeComponent();
        }

        private void txt_ActivationCode_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // The code box only accepts pasting and editing: Ctrl+A, Ctrl+C and Ctrl+V, Backspace,
            // Delete, the arrow keys, Home, End and Page Up or Page Down. Every other key is
            // suppressed, so typed characters never reach the box.
            switch (e.KeyCode)
            {
                case Keys.A:
                case Keys.C:
                case Keys.V:
                    // Reads the modifier state from the WPF Keyboard class rather than from the
                    // event args. Without Ctrl, these letters fall through to suppression like any
                    // other key.
                    if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control)
                    {
                        e.SuppressKeyPress = false;
                        return;
                    }
                    break;
                case Keys.Back:
                // The Ctrl key on its own must pass, so that holding it before A, C or V is not
                // swallowed.
                case Keys.ControlKey:
                case Keys.Home:
                case Keys.End:
                case Keys.Prior:
                case Keys.Next:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Delete:
                    return;
            }
            e.SuppressKeyPress = true;
            e.Handled = true;
        }
        #endregion Constructors
        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(LicenseActivationForm));
            this.txt_ActivationCode = new System.Windows.Forms.TextBox();
            this.btn_ValidateCode = new System.Windows.Forms.Button();
            this.lbl_GetCode = new System.Windows.Forms.LinkLabel();
            this.grp_txtActivation = new System.Windows.Forms.GroupBox();
            this.txt_domainName = new System.Windows.Forms.TextBox();
            this.grp_txtDomainName = new System.Windows.Forms.GroupBox();
            this.grp_txtActivation.SuspendLayout();
            this.grp_txtDomainName.SuspendLayout();
            this.SuspendLayout();
            // 
            // txt_ActivationCode
            // 
            this.txt_ActivationCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_ActivationCode.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.txt_ActivationCode.HideSelection = false;
            this.txt_ActivationCode.Location = new System.Drawing.Point(14, 25);
            this.txt_ActivationCode.Multiline = true;
            this.txt_ActivationCode.Name = "txt_ActivationCode";
            this.txt_ActivationCode.Size = new System.Drawing.Size(425, 131);
            this.txt_ActivationCode.TabIndex = 0;
            this.txt_ActivationCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_ActivationCode_KeyDown);
            // 
            // btn_ValidateCode
            // 
            this.btn_ValidateCode.BackColor = System.Drawing.Color.White;
            this.btn_ValidateCode.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
            this.btn_ValidateCode.ForeColor = System.Drawing.Color.MidnightBlue;
            this.btn_ValidateCode.Location = new System.Drawing.Point(234, 316);
            this.btn_ValidateCode.Name = "btn_ValidateCode";
            this.btn_ValidateCode.Size = new System.Drawing.Size(104, 38);
            this.btn_ValidateCode.TabIndex = 1;
            this.btn_ValidateCode.Text = "Validate";
            this.btn_ValidateCode.UseVisualStyleBackColor = false;
            this.btn_ValidateCode.Click += new System.EventHandler(this.btn_ValidateCode_Click);
            // 
            // lbl_GetCode
            // 
            this.lbl_GetCode.AutoSize = true;
            this.lbl_GetCode.BackColor = System.Drawing.Color.Transparent;
            this.lbl_GetCode.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold);
            this.lbl_GetCode.Location = new System.Drawing.Point(208, 275);
            this.lbl_GetCode.Name = "lbl_GetCode";
            this.lbl_GetCode.Size = new System.Drawing.Size(157, 21);
            this.lbl_GetCode.TabIndex = 2;
            this.lbl_GetCode.TabStop = true;
            this.lbl_GetCode.Text = "Get Activation Code";
            this.lbl_GetCode.Click += new System.EventHandler(this.lbl_GetCode_Click);
            // 
            // grp_txtActivation
            // 
            this.grp_txtActivation.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.grp_txtActivation.Controls.Add(this.txt_ActivationCode);
            this.grp_txtActivation.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.grp_txtActivation.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold);
            this.grp_txtActivation.Location = new System.Drawing.Point(63, 12);
            this.grp_txtActivation.Name = "grp_txtActivation";
            this.grp_txtActivation.Size = new System.Drawing.Size(453, 166);
            this.grp_txtActivation.TabIndex = 3;
            this.grp_txtActivation.TabStop = false;
            this.grp_txtActivation.Text = "Paste Activation Code here.";
            // 
            // txt_domainName
            // 
            this.txt_domainName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txt_domainName.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.txt_domainName.Location = new System.Drawing.Point(14, 24);
            this.txt_domainName.Name = "txt_domainName";
            this.txt_domainName.Size = new System.Drawing.Size(425, 22);
            this.txt_domainName.TabIndex = 4;
            // 
            // grp_txtDomainName
            // 
            this.grp_txtDomainName.BackColor = System.Drawing.Color.White;
            this.grp_txtDomainName.Controls.Add(this.txt_domainName);
            this.grp_txtDomainName.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.grp_txtDomainName.Location = new System.Drawing.Point(63, 195);
            this.grp_txtDomainName.Name = "grp_txtDomainName";
            this.grp_txtDomainName.Size = new System.Drawing.Size(453, 60);
            this.grp_txtDomainName.TabIndex = 5;
            this.grp_txtDomainName.TabStop = false;
            this.grp_txtDomainName.Text = "Enter Registered Domain Name";
            // 
            // LicenseActivationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.BackgroundImage = global::ZenroTra.Properties.Resources.panelBack;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(588, 384);
            this.Controls.Add(this.grp_txtDomainName);
            this.Controls.Add(this.grp_txtActivation);
            this.Controls.Add(this.lbl_GetCode);
            this.Controls.Add(this.btn_ValidateCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(componentResourceManager.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseActivationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PrinoVex Lotus Notes to MBOX Converter";
            this.grp_txtActivation.ResumeLayout(false);
            this.grp_txtActivation.PerformLayout();
            this.grp_txtDomainName.ResumeLayout(false);
            this.grp_txtDomainName.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Component Designer generated code

        private void lbl_GetCode_Click(object sender, EventArgs e)
        {
            Process.Start(CustomerSettings.RegisterRequest);
        }

        #region BTN_VALIDATE_CODE

        private void btn_ValidateCode_Click(object sender, EventArgs e)
        {
            // A whitespace-only entry passes this check but trims to an empty string. Parsing then
            // throws inside ValidateProductID, which returns false.
            if (string.IsNullOrEmpty(txt_ActivationCode.Text) || string.IsNullOrEmpty(txt_domainName.Text))
                return;

            string ActivationCode = txt_ActivationCode.Text.Trim();
            string DomainName = txt_domainName.Text.Trim();

            // Runs before the server call, so a matching token's order ids are already saved even
            // when activation then fails.
            if (!ValidateProductID(ActivationCode))
                return;

            try
            {
                // The code is sent twice: appended to the URL and as the request body.
                var url = CustomerSettings.ValidateLicense + ActivationCode;

                using (WebClient client = new WebClient())
                {
                    try
                    {
                        // UploadString throws on an HTTP error status. The inner catch then shows
                        // the same invalid-code alert as a null reply.
                        var result = client.UploadString(url, ActivationCode);

                        if (result != null)
                        {
                            CustomerSettings.ActivationCode = ActivationCode;
                            CustomerSettings.DomainName = DomainName;

                            // BeginInvoke queues the alert and the Close call, so they run after
                            // this handler returns, not inside it.
                            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(delegate
                            {
                                SysUtil.ShowAlert(MessageClass.strAppName, "License Activated.", Choice.OK, IconType.Warning);

                                this.Close();
                            }));
                        }
                        else
                        {
                            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(delegate
                            {
                                SysUtil.ShowAlert(MessageClass.strAppName, "Invalid Activation Code", Choice.OK, IconType.Warning);
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(delegate
                        {
                            SysUtil.ShowAlert(MessageClass.strAppName, "Invalid Activation Code", Choice.OK, IconType.Warning);
                        }));

                        m_objLogFile.Error("LicenseActivation->result exception: " + ex);
                        m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("LicenseActivation->ValidateCode: " + ex);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }

        private bool ValidateProductID(string ActivationCode)
        {
            try
            {
                var sProductId = "";
                var sOrderId = "";
                var sOrderDetailsId = "";
                var sCertserialnumber = "";

                var handler = new JwtSecurityTokenHandler();
                // Reads the token without any signature or expiry check. A string that is not a
                // JWT makes ReadToken throw, and the outer catch returns false with no alert.
                var jwtSecurityToken = handler.ReadToken(ActivationCode) as JwtSecurityToken;

                // FirstOrDefault yields null when a claim is absent. For example, a token without
                // productId fails the comparison below unless ProductID is also null.
                sProductId = jwtSecurityToken.Claims.Where(claim => claim.Type == "productId").Select(claim => claim.Value).FirstOrDefault();
                sOrderId = jwtSecurityToken.Claims.Where(claim => claim.Type == "orderId").Select(claim => claim.Value).FirstOrDefault();
                sOrderDetailsId = jwtSecurityToken.Claims.Where(claim => claim.Type == "orderDetailsId").Select(claim => claim.Value).FirstOrDefault();
                sCertserialnumber = jwtSecurityToken.Claims.Where(claim => claim.Type == "certserialnumber").Select(claim => claim.Value).FirstOrDefault();

                if (CustomerSettings.ProductID == sProductId)
                {
                    // Convert.ToInt64 turns a missing (null) claim into 0. A non-numeric value
                    // such as "A12" throws FormatException, which returns false silently.
                    CustomerSettings.OrderID = Convert.ToInt64(sOrderId);
                    CustomerSettings.OrderDetailsID = Convert.ToInt64(sOrderDetailsId);
                    CustomerSettings.Certserialnumber = Convert.ToInt64(sCertserialnumber);

                    // The three ids are persisted here, before the activation code and domain are
                    // assigned in the click handler.
                    CustomerSettings.SaveChanges();
                    return true;
                }
                else
                {
                    // Only a product mismatch shows an alert here. Parse and conversion failures
                    // return false quietly.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(delegate
                    {
                        SysUtil.ShowAlert(MessageClass.strAppName, "Invalid Activation Code", Choice.OK, IconType.Warning);
                    }));
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
