namespace Win16NewExecutableFormatViewer
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabHeaders = new System.Windows.Forms.TabPage();
            this.headersTextBox = new System.Windows.Forms.TextBox();
            this.tabTables = new System.Windows.Forms.TabPage();
            this.tablesTextBox = new System.Windows.Forms.TextBox();
            this.tabSegments = new System.Windows.Forms.TabPage();
            this.segmentsTextBox = new System.Windows.Forms.TextBox();
            this.tabExports = new System.Windows.Forms.TabPage();
            this.exportsTextBox = new System.Windows.Forms.TextBox();
            this.tabImports = new System.Windows.Forms.TabPage();
            this.importsTextBox = new System.Windows.Forms.TextBox();
            this.tabResources = new System.Windows.Forms.TabPage();
            this.resourceViewerControl1 = new Win16NewExecutableFormatViewer.ResourceViewerControl();
            this.tabSegmentLayout = new System.Windows.Forms.TabPage();
            this.segmentLayoutVisualizerControl1 = new Win16NewExecutableFormatViewer.SegmentLayoutVisualizerControl();
            this.tabHex = new System.Windows.Forms.TabPage();
            this.binaryViewerControl1 = new Win16NewExecutableFormatViewer.BinaryViewerControl();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabHeaders.SuspendLayout();
            this.tabTables.SuspendLayout();
            this.tabSegments.SuspendLayout();
            this.tabExports.SuspendLayout();
            this.tabImports.SuspendLayout();
            this.tabResources.SuspendLayout();
            this.tabSegmentLayout.SuspendLayout();
            this.tabHex.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(884, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 639);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(884, 22);
            this.statusStrip1.TabIndex = 2;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Text = "Open a file with File > Open...";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabHeaders);
            this.tabControl1.Controls.Add(this.tabTables);
            this.tabControl1.Controls.Add(this.tabSegments);
            this.tabControl1.Controls.Add(this.tabExports);
            this.tabControl1.Controls.Add(this.tabImports);
            this.tabControl1.Controls.Add(this.tabResources);
            this.tabControl1.Controls.Add(this.tabSegmentLayout);
            this.tabControl1.Controls.Add(this.tabHex);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
            this.tabControl1.Location = new System.Drawing.Point(0, 24);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(884, 615);
            this.tabControl1.TabIndex = 1;
            // 
            // tabHeaders
            // 
            this.tabHeaders.Controls.Add(this.headersTextBox);
            this.tabHeaders.Name = "tabHeaders";
            this.tabHeaders.Text = "Headers";
            // 
            // headersTextBox
            // 
            this.headersTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.headersTextBox.Multiline = true;
            this.headersTextBox.Name = "headersTextBox";
            this.headersTextBox.ReadOnly = true;
            this.headersTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.headersTextBox.WordWrap = false;
            // 
            // tabTables
            // 
            this.tabTables.Controls.Add(this.tablesTextBox);
            this.tabTables.Name = "tabTables";
            this.tabTables.Text = "Tables";
            // 
            // tablesTextBox
            // 
            this.tablesTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablesTextBox.Multiline = true;
            this.tablesTextBox.Name = "tablesTextBox";
            this.tablesTextBox.ReadOnly = true;
            this.tablesTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tablesTextBox.WordWrap = false;
            // 
            // tabSegments
            // 
            this.tabSegments.Controls.Add(this.segmentsTextBox);
            this.tabSegments.Name = "tabSegments";
            this.tabSegments.Text = "Segments";
            // 
            // segmentsTextBox
            // 
            this.segmentsTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.segmentsTextBox.Multiline = true;
            this.segmentsTextBox.Name = "segmentsTextBox";
            this.segmentsTextBox.ReadOnly = true;
            this.segmentsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.segmentsTextBox.WordWrap = false;
            // 
            // tabExports
            // 
            this.tabExports.Controls.Add(this.exportsTextBox);
            this.tabExports.Name = "tabExports";
            this.tabExports.Text = "Exports";
            // 
            // exportsTextBox
            // 
            this.exportsTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exportsTextBox.Multiline = true;
            this.exportsTextBox.Name = "exportsTextBox";
            this.exportsTextBox.ReadOnly = true;
            this.exportsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.exportsTextBox.WordWrap = false;
            // 
            // tabImports
            // 
            this.tabImports.Controls.Add(this.importsTextBox);
            this.tabImports.Name = "tabImports";
            this.tabImports.Text = "Imports";
            // 
            // importsTextBox
            // 
            this.importsTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.importsTextBox.Multiline = true;
            this.importsTextBox.Name = "importsTextBox";
            this.importsTextBox.ReadOnly = true;
            this.importsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.importsTextBox.WordWrap = false;
            // 
            // tabResources
            // 
            this.tabResources.Controls.Add(this.resourceViewerControl1);
            this.tabResources.Name = "tabResources";
            this.tabResources.Text = "Resources";
            // 
            // resourceViewerControl1
            // 
            this.resourceViewerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resourceViewerControl1.Name = "resourceViewerControl1";
            // 
            // tabSegmentLayout
            // 
            this.tabSegmentLayout.Controls.Add(this.segmentLayoutVisualizerControl1);
            this.tabSegmentLayout.Name = "tabSegmentLayout";
            this.tabSegmentLayout.Text = "Segment Layout";
            // 
            // segmentLayoutVisualizerControl1
            // 
            this.segmentLayoutVisualizerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.segmentLayoutVisualizerControl1.Name = "segmentLayoutVisualizerControl1";
            // 
            // tabHex
            // 
            this.tabHex.Controls.Add(this.binaryViewerControl1);
            this.tabHex.Name = "tabHex";
            this.tabHex.Text = "Hex";
            // 
            // binaryViewerControl1
            // 
            this.binaryViewerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.binaryViewerControl1.Name = "binaryViewerControl1";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "New Executable files (*.exe;*.dll;*.drv;*.fon)|*.exe;*.dll;*.drv;*.fon|All files (*.*)|*.*";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 661);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "Win16 New Executable Format Viewer";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabHeaders.ResumeLayout(false);
            this.tabHeaders.PerformLayout();
            this.tabTables.ResumeLayout(false);
            this.tabTables.PerformLayout();
            this.tabSegments.ResumeLayout(false);
            this.tabSegments.PerformLayout();
            this.tabExports.ResumeLayout(false);
            this.tabExports.PerformLayout();
            this.tabImports.ResumeLayout(false);
            this.tabImports.PerformLayout();
            this.tabResources.ResumeLayout(false);
            this.tabSegmentLayout.ResumeLayout(false);
            this.tabHex.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabHeaders;
        internal System.Windows.Forms.TextBox headersTextBox;
        private System.Windows.Forms.TabPage tabTables;
        internal System.Windows.Forms.TextBox tablesTextBox;
        private System.Windows.Forms.TabPage tabSegments;
        internal System.Windows.Forms.TextBox segmentsTextBox;
        private System.Windows.Forms.TabPage tabExports;
        internal System.Windows.Forms.TextBox exportsTextBox;
        private System.Windows.Forms.TabPage tabImports;
        internal System.Windows.Forms.TextBox importsTextBox;
        private System.Windows.Forms.TabPage tabResources;
        internal ResourceViewerControl resourceViewerControl1;
        private System.Windows.Forms.TabPage tabSegmentLayout;
        internal SegmentLayoutVisualizerControl segmentLayoutVisualizerControl1;
        private System.Windows.Forms.TabPage tabHex;
        internal BinaryViewerControl binaryViewerControl1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
