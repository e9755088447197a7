using System.Windows.Forms;

namespace Win16NewExecutableFormatViewer
{
	partial class BinaryViewerControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private VScrollBar vScrollBar1;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.SuspendLayout();
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScrollBar1.Location = new System.Drawing.Point(133, 0);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(17, 150);
			this.vScrollBar1.TabIndex = 0;
			this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
			this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);
			// 
			// BinaryViewerControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.vScrollBar1);
			this.Name = "BinaryViewerControl";
			this.SizeChanged += new System.EventHandler(this.BinaryViewerControl_SizeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.BinaryViewerControl_Paint);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BinaryViewerControl_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BinaryViewerControl_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BinaryViewerControl_MouseUp);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
