/*
 * Opens a chosen file and shows it. OpenFile reads the bytes and has NeFormat parse them; if
 * parsing reported no errors, it resolves imported names against modules in the file's own folder.
 * Any exception along the way is added to the same error list, so one check afterwards decides
 * between two outcomes. With errors, ShowFile puts the path and the joined messages in the status
 * bar and empties every view. Otherwise it fills the five text tabs from the parsed tables and
 * hands the resources, memory layout and raw bytes to the three custom controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Win16NewExecutableFormatViewer
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog leaves the current file and every view as they were.
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                OpenFile(openFileDialog1.FileName);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Replaces everything shown with the contents of FileName. Parse errors, and any exception
        /// thrown while reading, parsing or resolving imports, go to the status bar and leave every
        /// view empty.
        /// </summary>
        internal void OpenFile(string FileName)
        {
            NeFormat ne = new NeFormat();
            // Stays null if reading throws; the bytes are only passed on when no errors were
            // collected.
            byte[] data = null;

            try
            {
                data = File.ReadAllBytes(FileName);
                ne.Load(data);

                // Name resolution needs a fully parsed file, so it runs only when Load added no
                // errors.
                if (ne.Errors.Count == 0)
                {
                    // Imported modules are looked for beside the opened file.
                    CResolver resolver = new CResolver();
                    resolver.SearchPath = new List<string> { Path.GetDirectoryName(Path.GetFullPath(FileName)) };
                    ne.ResolveNames(resolver);
                }
            }
            catch (Exception ex)
            {
                // The exception text joins any messages Load already gathered, so a failure in
                // ResolveNames is reported the same way and blanks the views.
                ne.Errors.Add(ex.Message);
            }

            if (ne.Errors.Count > 0)
            {
                // For example, errors "A" and "B" give the status "path: A; B".
                ShowFile(FileName + ": " + string.Join("; ", ne.Errors), null, null);
                return;
            }

            ShowFile(FileName, ne, data);
        }

        /// <summary>
        /// Fills every view from ne and the file's bytes, or empties them all when ne is null.
        /// </summary>
        private void ShowFile(string Status, NeFormat ne, byte[] Data)
        {
            toolStripStatusLabel1.Text = Status;

            StringBuilder headers = new StringBuilder();
            StringBuilder tables = new StringBuilder();
            StringBuilder segments = new StringBuilder();
            StringBuilder exports = new StringBuilder();
            StringBuilder imports = new StringBuilder();

            if (ne != null)
            {
                headers.AppendFormat("MZ Header\r\n{0}\r\n\r\nNE Header\r\n{1}", ne.MzHeader, ne.NeHeader);

                tables.AppendFormat("Entry Table\r\n{0}\r\n", ne.EntryTable);
                tables.AppendFormat("Segment Table\r\n{0}\r\n", ne.SegmentTable);
                tables.AppendFormat("Resource Table\r\n{0}\r\n", ne.ResourceTable);
                tables.AppendFormat("Resident Names\r\n{0}\r\n", ne.ResidentNameTable);
                tables.AppendFormat("Non-Resident Names\r\n{0}\r\n", ne.NonResidentNameTable);
                tables.AppendFormat("Imported Names\r\n{0}", ne.ImportedNameOffsetTable);

                // Segments are numbered from 1, and each segment's line is followed by its
                // relocation records.
                int number = 1;
                foreach (var segment in ne.Segments)
                {
                    segments.AppendFormat("Segment {0} ({1}): {2}\r\n", number++, segment.HeaderItem.CodeSegment ? "Code" : "Data", segment);
                    foreach (var reloc in segment.Relocs)
                    {
                        segments.AppendFormat("{0}\r\n", reloc);
                    }
                }

                foreach (var export in ne.GetExports())
                {
                    // Ordinals are right-aligned in five columns; ordinal 12 prints as three
                    // spaces and then 12.
                    exports.AppendFormat("{0,5}  {1}\r\n", export.Ordinal, export.Name);
                }

                foreach (var import in ne.GetImports())
                {
                    // The module name is left-aligned in twelve characters; a longer one shifts
                    // that row's ordinal and name to the right.
                    imports.AppendFormat("{0,-12} {1,5}  {2}\r\n", import.Module, import.Ordinal, import.Name);
                }
            }

            // The texts are assigned even when ne is null, which clears whatever an earlier file
            // left in them.
            headersTextBox.Text = headers.ToString();
            tablesTextBox.Text = tables.ToString();
            segmentsTextBox.Text = segments.ToString();
            exportsTextBox.Text = exports.ToString();
            importsTextBox.Text = imports.ToString();

            // Both controls read plain fields when they paint, so they are repainted here.
            resourceViewerControl1.Resources = ne == null ? null : ne.Resources;
            resourceViewerControl1.Invalidate();
            segmentLayoutVisualizerControl1.MemoryLayout = ne == null ? new NeFormat.CMemoryLayout() : ne.MemoryLayout;
            segmentLayoutVisualizerControl1.Invalidate();
            binaryViewerControl1.Data = Data;
        }
    }
}
