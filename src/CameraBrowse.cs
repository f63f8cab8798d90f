/*
 * Lists the filter wheels found by a native scan and lets the user pick one. The scan's callback
 * feeds ids into CameraIds through AddCamera. CameraScanDone is then called once: it opens each id
 * in turn, keeps only the ones that report connected, and adds a row with the wheel's description
 * for each, so CameraIds and the list rows stay index-aligned. OK or a double click maps the
 * selected row back to its id and stores it as text in SelectedCameraId, which the caller reads
 * after the modal dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Text;

namespace ASCOM.RenlaBex
{
	/// <summary>
	/// Summary description for CameraBrowse.
	/// </summary>
	public class CameraBrowse : Form
	{

		public bool BrowseForFilters = false;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Public so the calling form can read the row count and preselect a row before showing the
		/// dialog.
		/// </summary>
		public System.Windows.Forms.ListBox listBoxCameras;
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Empty means no choice was made, and the caller tests for this.
		/// </summary>
		public string SelectedCameraId = "";
		/// <summary>
		/// Holds uint ids boxed as objects; after CameraScanDone, entry n is the id behind list row
		/// n.
		/// </summary>
		public ArrayList CameraIds = new ArrayList(0);

		public CameraBrowse()
		{
			InitializeComponent();
		}

		public void AddCamera(
			uint Id)
		{
			// Called from the native enumeration callback once per id reported, and duplicates are
			// kept as given.
			CameraIds.Add(Id);
		}

		
		public void CameraScanDone()
		{
            if (CameraIds.Count > 0)
			{
				for (int Ind = 0; Ind < CameraIds.Count; Ind++)
				{
					uint Id = (uint)CameraIds[Ind];

                    byte ibTest = 0;
					// Both the all-ones value and zero are treated as no handle.
					ulong Handle = Driver.filtersCreate(Id);
					if (Handle != 0xFFFFFFFFFFFFFFFF && Handle != 0)
					{
						Driver.filtersInitialize(Handle);
						// A failed read, or a false flag, counts as no wheel present, and the handle is
						// released.
						if ((Driver.filtersGetBoolean(Handle, Driver.gbConnected, out ibTest) == 0) || ibTest == 0)
						{
							Driver.filtersUnInitialize(Handle);
							Driver.filtersRelease(Handle);
							Handle = 0xFFFFFFFFFFFFFFFF;
						}
					}

					// Handle was reset to all-ones above when the wheel did not report connected,
					// so only wheels that opened and reported connected reach here.
					if (Handle != 0xFFFFFFFFFFFFFFFF && Handle != 0)
					{
						// The capacity of 256 leaves room for the 255 passed as the maximum
						// length.
						StringBuilder sDescription = new StringBuilder(256);
						Driver.filtersGetString(Handle, Driver.gsFWDescription, 255, sDescription);

						// For id 5 the row is the description followed by " (id=5)".
						listBoxCameras.Items.Add(sDescription.ToString() + " (id=" + Id.ToString() + ")");

						// Each handle is opened only for the scan and is released right after its
						// row is added.
						Driver.filtersUnInitialize(Handle);
						Driver.filtersRelease(Handle);
					}
					else
						// An id that is not listed is dropped, so that each row's index is its id's.
						CameraIds.RemoveAt(Ind--);
				}
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// SelectedIndex is -1 when nothing is selected, so the lookup throws and the catch
				// leaves the id empty.
				uint Id = (uint)CameraIds[listBoxCameras.SelectedIndex];
				SelectedCameraId = Id.ToString();
			}
			catch
			{
				SelectedCameraId = "";
			}
			// Close ends the modal dialog. SelectedCameraId is still readable afterwards.
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Works like OK, so a double click picks a row and closes the dialog in one step.
		/// </summary>
		private void listBoxCameras_DoubleClick(object sender, System.EventArgs e)
		{
			try
			{
				uint Id = (uint)CameraIds[listBoxCameras.SelectedIndex];
				SelectedCameraId = Id.ToString();
			}
			catch
			{
				SelectedCameraId = "";
			}
			Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.listBoxCameras = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(48, 169);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(169, 169);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // listBoxCameras
            // 
            this.listBoxCameras.FormattingEnabled = true;
            this.listBoxCameras.Location = new System.Drawing.Point(12, 29);
            this.listBoxCameras.Name = "listBoxCameras";
            this.listBoxCameras.Size = new System.Drawing.Size(268, 134);
            this.listBoxCameras.TabIndex = 2;
            this.listBoxCameras.DoubleClick += new System.EventHandler(this.listBoxCameras_DoubleClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(134, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Select filter wheel from list::";
            // 
            // CameraBrowse
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 199);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBoxCameras);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CameraBrowse";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Filter Wheels Search";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
