/*
 * Picks only a time of day for the alarm in a modal dialog linked to mainForm through InstanceRef.
 * When it shows, it presets the picker. On OK it hands mainForm that time on today's date and
 * shows it on the alarm label in the current clock format, while Cancel changes nothing.
 */
using System;
using System.Windows.Forms;

namespace riseandshine {
    /// <summary>
    /// The dialog that sets the wake-up time.
    /// </summary>
    public class timeSetter : Form {
        internal mainForm InstanceRef;

        private System.Windows.Forms.DateTimePicker dtpWakeupTime;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        public timeSetter() {
            InitializeComponent();
        }

        // each time it opens: the saved wake-up time, else now
        protected override void OnVisibleChanged(EventArgs e) {
            if (Visible) {
                DateTime dt = InstanceRef.getWakeupTime();
                dtpWakeupTime.Value = (dt.Year != 1) ? dt : DateTime.Now;
            }
            base.OnVisibleChanged(e);
        }

        private void btnOK_Click(object sender, EventArgs e) {
            // today's date; mainForm works out the next occurrence itself
            DateTime dt = DateTime.Today + dtpWakeupTime.Value.TimeOfDay;
            InstanceRef.setWakeupTime(dt);
            // Example: 07:00 shows as 07:00:00 under HH:mm:ss.
            InstanceRef.lblAlarmTimeDisplay.Text = dt.ToString(InstanceRef.timeMode);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent() {
            this.dtpWakeupTime = new System.Windows.Forms.DateTimePicker();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // dtpWakeupTime
            // 
            this.dtpWakeupTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpWakeupTime.Location = new System.Drawing.Point(12, 12);
            this.dtpWakeupTime.Name = "dtpWakeupTime";
            this.dtpWakeupTime.ShowUpDown = true;
            this.dtpWakeupTime.Size = new System.Drawing.Size(200, 20);
            this.dtpWakeupTime.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(56, 50);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(137, 50);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // timeSetter
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(224, 85);
            this.Controls.Add(this.dtpWakeupTime);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "timeSetter";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Set Wakeup Time";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
