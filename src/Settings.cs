/*
 * Edits the alarm's snooze minutes, clock format, language and gradual volume in a modal dialog
 * tied to the main window through InstanceRef. Each time the dialog becomes visible it loads the
 * current choices from mainForm. OK copies them back, rebuilds the main window's texts and redraws
 * both time labels at once, while Cancel has no handler and leaves mainForm as it was. InstanceRef
 * must be set before the dialog is shown, because both handlers read it.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace riseandshine {
    /// <summary>
    /// The settings dialog: snooze minutes, 12/24-hour clock, language and gradual volume.
    /// </summary>
    public class Settings : Form {
        internal mainForm InstanceRef;

        /// <summary>
        /// Internal, unlike the other controls, so mainForm can put the snooze minutes in; the
        /// designer sets its minimum to 1.
        /// </summary>
        internal System.Windows.Forms.NumericUpDown snoozeTimeUpDown;
        private System.Windows.Forms.Label lblSnoozeTime;
        private System.Windows.Forms.RadioButton rb12Hour;
        private System.Windows.Forms.RadioButton rb24Hour;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.ComboBox cbLanguage;
        private System.Windows.Forms.CheckBox chkGradualVolume;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        public Settings() {
            InitializeComponent();
        }

        // each time it opens: the current values (mainForm sets the snooze minutes)
        protected override void OnVisibleChanged(EventArgs e) {
            if (Visible) {
                rb12Hour.Checked = (InstanceRef.currclockmode == "12");
                rb24Hour.Checked = !rb12Hour.Checked;

                // en-US is the neutral lang.resx, then each satellite folder's culture
                cbLanguage.Items.Clear();
                cbLanguage.Items.Add(CultureInfo.GetCultureInfo("en-US"));
                cbLanguage.Items.AddRange(InstanceRef.locales.ToArray());
                // Matched by Name because locales holds its own CultureInfo objects; if no name
                // matches, nothing is selected, since clearing the items reset the selection.
                foreach (CultureInfo ci in cbLanguage.Items) {
                    if (ci.Name == InstanceRef.culture.Name) {
                        cbLanguage.SelectedItem = ci;
                    }
                }

                chkGradualVolume.Checked = InstanceRef.gradualVolume;
            }
            base.OnVisibleChanged(e);
        }

        private void btnOK_Click(object sender, EventArgs e) {
            InstanceRef.snoozeTime = (int)snoozeTimeUpDown.Value;
            InstanceRef.currclockmode = rb12Hour.Checked ? "12" : "24";
            // Example: 18:30 reads 06:30:00 PM with hh:mm:ss tt under en-US, and 18:30:00 with
            // HH:mm:ss.
            InstanceRef.timeMode = rb12Hour.Checked ? "hh:mm:ss tt" : "HH:mm:ss";
            InstanceRef.culture = (CultureInfo)cbLanguage.SelectedItem;
            InstanceRef.currlang = InstanceRef.culture.Name;
            InstanceRef.gradualVolume = chkGradualVolume.Checked;

            // Texts first, then one clock tick by hand, so the current time switches format now
            // instead of on the timer's next tick.
            InstanceRef.InitializeText();
            InstanceRef.currentTimeTimerEventProcessor(null, null);
            // a set wake-up time is shown again in the new format
            if (InstanceRef.getWakeupTime().Year != 1) {
                InstanceRef.lblAlarmTimeDisplay.Text = InstanceRef.getWakeupTime().ToString(InstanceRef.timeMode);
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent() {
            this.lblSnoozeTime = new System.Windows.Forms.Label();
            this.snoozeTimeUpDown = new System.Windows.Forms.NumericUpDown();
            this.rb12Hour = new System.Windows.Forms.RadioButton();
            this.rb24Hour = new System.Windows.Forms.RadioButton();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.chkGradualVolume = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.snoozeTimeUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSnoozeTime
            // 
            this.lblSnoozeTime.Location = new System.Drawing.Point(12, 14);
            this.lblSnoozeTime.Name = "lblSnoozeTime";
            this.lblSnoozeTime.Size = new System.Drawing.Size(130, 20);
            this.lblSnoozeTime.TabIndex = 0;
            this.lblSnoozeTime.Text = "Snooze time (minutes):";
            // 
            // snoozeTimeUpDown
            // 
            this.snoozeTimeUpDown.Location = new System.Drawing.Point(150, 12);
            this.snoozeTimeUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.snoozeTimeUpDown.Name = "snoozeTimeUpDown";
            this.snoozeTimeUpDown.Size = new System.Drawing.Size(60, 20);
            this.snoozeTimeUpDown.TabIndex = 1;
            this.snoozeTimeUpDown.Value = new decimal(new int[] {
            9,
            0,
            0,
            0});
            // 
            // rb12Hour
            // 
            this.rb12Hour.Location = new System.Drawing.Point(12, 42);
            this.rb12Hour.Name = "rb12Hour";
            this.rb12Hour.Size = new System.Drawing.Size(100, 20);
            this.rb12Hour.TabIndex = 2;
            this.rb12Hour.Text = "12-hour clock";
            this.rb12Hour.UseVisualStyleBackColor = true;
            // 
            // rb24Hour
            // 
            this.rb24Hour.Location = new System.Drawing.Point(120, 42);
            this.rb24Hour.Name = "rb24Hour";
            this.rb24Hour.Size = new System.Drawing.Size(100, 20);
            this.rb24Hour.TabIndex = 3;
            this.rb24Hour.Text = "24-hour clock";
            this.rb24Hour.UseVisualStyleBackColor = true;
            // 
            // lblLanguage
            // 
            this.lblLanguage.Location = new System.Drawing.Point(12, 74);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(62, 20);
            this.lblLanguage.TabIndex = 4;
            this.lblLanguage.Text = "Language:";
            // 
            // cbLanguage
            // 
            this.cbLanguage.DisplayMember = "NativeName";
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.Location = new System.Drawing.Point(80, 71);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(150, 21);
            this.cbLanguage.TabIndex = 5;
            // 
            // chkGradualVolume
            // 
            this.chkGradualVolume.Location = new System.Drawing.Point(12, 102);
            this.chkGradualVolume.Name = "chkGradualVolume";
            this.chkGradualVolume.Size = new System.Drawing.Size(200, 20);
            this.chkGradualVolume.TabIndex = 6;
            this.chkGradualVolume.Text = "Gradual volume";
            this.chkGradualVolume.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(74, 135);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(155, 135);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // Settings
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(242, 170);
            this.Controls.Add(this.lblSnoozeTime);
            this.Controls.Add(this.snoozeTimeUpDown);
            this.Controls.Add(this.rb12Hour);
            this.Controls.Add(this.rb24Hour);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.cbLanguage);
            this.Controls.Add(this.chkGradualVolume);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            ((System.ComponentModel.ISupportInitialize)(this.snoozeTimeUpDown)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
