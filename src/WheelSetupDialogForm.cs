/*
 * Setup dialog in which the user types or browses for a wheel id. The chosen id text is left in
 * CameraIdText, set from the text box on OK or from a browse result, and the caller reads it after
 * ShowDialog returns; it stays empty if neither happened. Browsing runs the native enumeration
 * into a CameraBrowse form, which keeps only usable ids in CameraScanDone, and the picker is shown
 * only when at least one wheel was listed. A separate button starts an external configuration
 * program that sits next to this assembly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ASCOM.RenlaBex
{
    /// <summary>
    /// Summary description for WheelSetupDialogForm.
    /// </summary>
    public class WheelSetupDialogForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private Button buttonCameraBrowse;
        /// <summary>
        /// Public so the caller can prefill the current id before showing the dialog.
        /// </summary>
        public TextBox textBoxCameraID;
        private Label label1;
        private Button cmdCancel;
        private Button cmdOK;
        private Panel WaitPanel;
        private Label labelWait;
        private Button buttonConfigureFilters;
        /// <summary>
        /// Empty means no new id, and the caller then keeps its old one.
        /// </summary>
        public string CameraIdText = "";
        public WheelSetupDialogForm()
        {
            InitializeComponent();
            // The wait panel covers the whole form, so it stays hidden until a scan runs.
            WaitPanel.Hide();
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // Cancel does not copy the text box, so only OK or a browse result passes text back.
            CameraIdText = textBoxCameraID.Text;
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Dispose();
        }

        private void buttonCameraBrowse_Click(object sender, EventArgs e)
        {
            CameraBrowse cb = new CameraBrowse();
            cb.CameraIds.Clear();

            WaitPanel.Show();
            // Pending messages are handled now, so that the panel is painted before the scan holds
            // the UI thread.
            Application.DoEvents();
            // The callback adds each id the native scan reports, before CameraScanDone opens them
            // one by one.
            Driver.filtersEnumerate(new Driver.EnumCallBack(cb.AddCamera));
            cb.CameraScanDone();
            WaitPanel.Hide();

            // No wheel was found, or every id was dropped, so the picker is not shown.
            if (cb.listBoxCameras.Items.Count == 0)
            {
                MessageBox.Show("No filter wheel found", "Filter Wheel", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The first row is preselected, so OK picks it without a click.
            cb.listBoxCameras.SelectedIndex = 0;
            cb.ShowDialog();
            // An empty id means the picker was cancelled or had no valid selection, and the text
            // box keeps its value.
            if (cb.SelectedCameraId != "")
            {
                textBoxCameraID.Text = cb.SelectedCameraId;
                // Copied here as well, so a browsed id is passed back even if this dialog is then
                // closed with Cancel.
                CameraIdText = textBoxCameraID.Text;
            }
            cb.Dispose();
        }

        private void WheelSetupDialogForm_Load(object sender, EventArgs e)
        {

        }

        private void buttonConfigureFilters_Click(object sender, EventArgs e)
        {
            try
            {
                Process proc = new Process();
                // The program path is built from the folder of the assembly that holds
                // CameraHandler, under a subfolder.
                string folder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(RenlaBex.CameraHandler)).Location);
                proc.StartInfo.FileName = Path.Combine(folder, "gXfwcf\\GxFWConfig.exe");
                // Any failure to start the program is swallowed, and the dialog stays as it was.
                proc.Start();
            }
            catch
            {
            }
        }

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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCameraBrowse = new System.Windows.Forms.Button();
            this.textBoxCameraID = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.WaitPanel = new System.Windows.Forms.Panel();
            this.labelWait = new System.Windows.Forms.Label();
            this.buttonConfigureFilters = new System.Windows.Forms.Button();
            this.WaitPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCameraBrowse
            // 
            this.buttonCameraBrowse.Location = new System.Drawing.Point(151, 21);
            this.buttonCameraBrowse.Name = "buttonCameraBrowse";
            this.buttonCameraBrowse.Size = new System.Drawing.Size(72, 23);
            this.buttonCameraBrowse.TabIndex = 10;
            this.buttonCameraBrowse.Text = "Browse ...";
            this.buttonCameraBrowse.UseVisualStyleBackColor = true;
            this.buttonCameraBrowse.Click += new System.EventHandler(this.buttonCameraBrowse_Click);
            // 
            // textBoxCameraID
            // 
            this.textBoxCameraID.Location = new System.Drawing.Point(15, 23);
            this.textBoxCameraID.Name = "textBoxCameraID";
            this.textBoxCameraID.Size = new System.Drawing.Size(119, 20);
            this.textBoxCameraID.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 18);
            this.label1.TabIndex = 13;
            this.label1.Text = "ID:";
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(151, 88);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(72, 24);
            this.cmdCancel.TabIndex = 12;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(15, 88);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(72, 24);
            this.cmdOK.TabIndex = 11;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // WaitPanel
            // 
            this.WaitPanel.Controls.Add(this.labelWait);
            this.WaitPanel.Location = new System.Drawing.Point(1, 2);
            this.WaitPanel.Name = "WaitPanel";
            this.WaitPanel.Size = new System.Drawing.Size(239, 121);
            this.WaitPanel.TabIndex = 15;
            this.WaitPanel.UseWaitCursor = true;
            // 
            // labelWait
            // 
            this.labelWait.AutoSize = true;
            this.labelWait.Location = new System.Drawing.Point(84, 55);
            this.labelWait.Name = "labelWait";
            this.labelWait.Size = new System.Drawing.Size(70, 13);
            this.labelWait.TabIndex = 0;
            this.labelWait.Text = "Please wait...";
            this.labelWait.UseWaitCursor = true;
            // 
            // buttonConfigureFilters
            // 
            this.buttonConfigureFilters.Location = new System.Drawing.Point(15, 54);
            this.buttonConfigureFilters.Name = "buttonConfigureFilters";
            this.buttonConfigureFilters.Size = new System.Drawing.Size(119, 24);
            this.buttonConfigureFilters.TabIndex = 16;
            this.buttonConfigureFilters.Text = "Configure filters ...";
            this.buttonConfigureFilters.UseVisualStyleBackColor = true;
            this.buttonConfigureFilters.Click += new System.EventHandler(this.buttonConfigureFilters_Click);
            // 
            // WheelSetupDialogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(240, 124);
            this.Controls.Add(this.WaitPanel);
            this.Controls.Add(this.buttonCameraBrowse);
            this.Controls.Add(this.textBoxCameraID);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.buttonConfigureFilters);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WheelSetupDialogForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WheelSetupDialogForm";
            this.Load += new System.EventHandler(this.WheelSetupDialogForm_Load);
            this.WaitPanel.ResumeLayout(false);
            this.WaitPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
