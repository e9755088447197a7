/*
 * Exercises the viewer form end to end: each test opens a generated program file, or a broken one,
 * through Form1.OpenFile and then checks the text boxes, status bar, hex view, resource view and
 * segment map. The test class builds files with NeFile. Sample gives a small program holding
 * segments, relocations, names, module references and one resource of each drawn kind. Each test
 * gets its own form and temporary folder, made in the constructor and removed in Dispose. Draw,
 * Raise and Colors let tests paint controls offscreen, call their protected mouse handlers and
 * sample the pixels that result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Win16NewExecutableFormatViewer.Tests
{
    public class ViewerTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per test instance keeps every test's files, including module files found
        /// beside the opened program, apart from other tests.
        /// </summary>
        readonly string Folder = Path.Combine(Path.GetTempPath(), "nefile-" + Guid.NewGuid().ToString("N"));
        readonly Form1 Form = new Form1();

        public ViewerTests()
        {
            Directory.CreateDirectory(Folder);
            // The form is shown before any test draws its controls or raises events on them.
            Form.Show();
        }

        public void Dispose()
        {
            Form.Close();
            // Recursive delete removes every file the test wrote through Write.
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Builds a menu resource whose three top-level popups are &amp;File, &amp;Edit and
        /// &amp;Help, with nested items and one empty separator entry, as
        /// ResourcesOfEachKindAreLoadedAndDrawn checks.
        /// </summary>
        internal static byte[] MenuBytes = NeFile.Bytes(0u,
            0x10, "&File", 0, 101, "&Open...", 0x90, "&Recent", 0, 111, "first.txt", 0x80, 112, "second.txt",
            0x10, "&Edit", 1, 201, "&Undo", 0, 0, "", 0x88, 202, "&Wrap",
            0x90, "&Help", 0x80, 301, "&About...");

        /// <summary>
        /// A 4-pixel-wide icon at 4 bpp whose rows are black, white, black, black. Both masks pad
        /// each row to four bytes with 0xFF.
        /// </summary>
        internal static byte[] IconBytes(uint Height)
        {
            // Sixteen palette entries: index 15 is white and the rest are black, so a nibble of
            // 0xF draws white and 0 draws black.
            var palette = Enumerable.Range(0, 16).Select(i => (object)(i == 15 ? 0x00FFFFFFu : 0u));
            // Each row is bytes 0x0F, 0x00 and two padding bytes; the nibbles 0, F, 0, 0 give
            // pixels black, white, black, black.
            var xor = Enumerable.Repeat(new object[] { (byte)0x0F, (byte)0, (byte)0xFF, (byte)0xFF }, 4).SelectMany(row => row);
            // A first byte of 0 covers all four pixels of a row; the remaining three bytes are
            // padding.
            var and = Enumerable.Repeat(new object[] { (byte)0, (byte)0xFF, (byte)0xFF, (byte)0xFF }, 4).SelectMany(row => row);
            // Height is written as given, so Sample passes 8 for the four image rows plus four
            // mask rows, while a large value such as 4000 makes the reader's mask run past the
            // data.
            return NeFile.Bytes(new object[] { 40u, 4u, Height, 1, 4, 0u, 16u, 0u, 0u, 0u, 0u }.Concat(palette).Concat(xor).Concat(and).ToArray());
        }

        /// <summary>
        /// A program with a code segment holding one relocation of each kind, a data segment,
        /// names, two module references and one resource of each kind the view draws.
        /// </summary>
        internal static NeFile Sample()
        {
            var file = new NeFile();
            file.Modules.AddRange(new[] { "KERNEL", "USER" });
            file.ResidentNames.Add(new KeyValuePair<string, ushort>("SAMPLE", 0));
            file.ResidentNames.Add(new KeyValuePair<string, ushort>("WEP", 1));
            file.NonResidentNames.Add(new KeyValuePair<string, ushort>("Sample application", 0));
            file.NonResidentNames.Add(new KeyValuePair<string, ushort>("SHOWABOUT", 2));
            // Read as a bundle of two entries in segment 1 at offsets 10h and 20h, which
            // TablesShowEveryTable expects as "01) 1:10h  E" and "02) 1:20h  E".
            file.EntryTable = new byte[] { 2, 1, 1, 0x10, 0, 1, 0x20, 0, 0, 0 };

            var code = new NeFile.Segment { Flags = 0x0150, Data = new byte[0x400] };
            // Imports ordinal 3 from module 1, printed as ImportedOrdinal with FunctionOrdinal 3.
            code.Relocs.Add(new NeFile.Reloc { Type = 1, Offset = 0x04, A = 1, B = 3 });
            code.Relocs.Add(new NeFile.Reloc { Type = 2, Offset = 0x0A, A = 2, Name = "MessageBox" });
            // Internal reference to offset 20h in segment 2, printed as SegmentOffset: 20h.
            code.Relocs.Add(new NeFile.Reloc { Type = 0, Offset = 0x10, A = 2, B = 0x20 });
            file.Segments.Add(code);
            file.Segments.Add(new NeFile.Segment { Flags = 0x0051, Data = new byte[0x400] });

            var strings = new List<byte>();
            // Sixteen length-prefixed strings (three named plus thirteen empty), so "World" lands
            // at index 2 of the string resource.
            foreach (var text in new[] { "Hello", "", "World" }.Concat(Enumerable.Repeat("", 13)))
            {
                strings.Add((byte)text.Length);
                strings.AddRange(Encoding.ASCII.GetBytes(text));
            }
            file.Resources.Add(new KeyValuePair<ushort, byte[]>(0x8004, MenuBytes));
            file.Resources.Add(new KeyValuePair<ushort, byte[]>(0x8006, strings.ToArray()));
            // Two accelerators, which the resource test expects to print as "<CTRL> O" and "<ALT>
            // F4".
            file.Resources.Add(new KeyValuePair<ushort, byte[]>(0x8009, NeFile.Bytes((byte)0x09, 0x4F, 101, (byte)0x91, 0x73, 102)));
            file.Resources.Add(new KeyValuePair<ushort, byte[]>(0x8005, NeFile.Bytes(0x80C80000u, (byte)0, 10, 20, 180, 60, "", "", "About Sample")));
            // Index 4 in Resources; ExceptionWhileLoadingIsShownAsAnError replaces this entry with
            // an oversized icon.
            file.Resources.Add(new KeyValuePair<ushort, byte[]>(0x8003, IconBytes(8)));
            return file;
        }

        string Write(string Name, byte[] Data)
        {
            string path = Path.Combine(Folder, Name);
            File.WriteAllBytes(path, Data);
            return path;
        }

        string OpenSample()
        {
            string path = Write("SAMPLE.EXE", Sample().Build());
            Form.OpenFile(path);
            return path;
        }

        internal static Bitmap Draw(Control Control)
        {
            // The bitmap matches the control's current size, so a control with zero width or
            // height makes Bitmap throw.
            var bitmap = new Bitmap(Control.Width, Control.Height);
            Control.DrawToBitmap(bitmap, new Rectangle(0, 0, Control.Width, Control.Height));
            return bitmap;
        }

        internal static void Raise(Control Control, string Method, MouseEventArgs Args)
        {
            // GetMethod looks the handler up on the Control base type, and Invoke on that virtual
            // method still runs the control's override.
            typeof(Control).GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control, new object[] { Args });
        }

        internal static List<Color> Colors(Bitmap Bitmap)
        {
            var result = new List<Color>();
            // Samples every second pixel in each direction, e.g. a 100×50 bitmap gives 50×25 =
            // 1250 colours, enough for the presence checks and comparisons below.
            for (int y = 0; y < Bitmap.Height; y += 2)
                for (int x = 0; x < Bitmap.Width; x += 2)
                    result.Add(Bitmap.GetPixel(x, y));
            return result;
        }

        [Fact]
        public void StartedViewerPaintsEveryViewBeforeAFileIsOpened()
        {
            // Painting every view with no file loaded must not throw.
            Draw(Form);
            Draw(Form.segmentLayoutVisualizerControl1);
            Draw(Form.resourceViewerControl1);
            Draw(Form.binaryViewerControl1);
            Assert.Equal("", Form.headersTextBox.Text);
        }

        [Fact]
        public void FileThatIsNotNeShowsItsErrorAndReplacesTheViews()
        {
            // Loading a valid file first fills the views, so the following checks prove the failed
            // load cleared them.
            OpenSample();
            Assert.NotEqual("", Form.headersTextBox.Text);

            Form.OpenFile(Write("README.TXT", Encoding.ASCII.GetBytes("This is a text file, not a program at all.")));

            Assert.Contains("Not an NE File - no MZ Header", Form.toolStripStatusLabel1.Text);
            Assert.All(new[] { Form.headersTextBox, Form.tablesTextBox, Form.segmentsTextBox, Form.exportsTextBox, Form.importsTextBox }, box => Assert.Equal("", box.Text));
            Assert.Null(Form.resourceViewerControl1.Resources);
            Assert.Null(Form.binaryViewerControl1.Data);
            Assert.Empty(Form.segmentLayoutVisualizerControl1.MemoryLayout.Regions);
        }

        [Fact]
        public void ExceptionWhileLoadingIsShownAsAnError()
        {
            var file = Sample();
            // Height 4000 makes the icon mask extend far past the resource data, so loading throws
            // and the form shows the message instead of partial views.
            file.Resources[4] = new KeyValuePair<ushort, byte[]>(0x8003, IconBytes(4000));
            Form.OpenFile(Write("BADICON.EXE", file.Build()));

            Assert.Contains("Icon mask extends beyond the end of the file", Form.toolStripStatusLabel1.Text);
            Assert.Equal("", Form.headersTextBox.Text);
        }

        [Fact]
        public void HeadersShowTheStubMessageAndTheNeHeader()
        {
            OpenSample();
            string text = Form.headersTextBox.Text;
            Assert.Contains("This program requires Microsoft Windows.", text);
            Assert.Contains("Signature = 454Eh", text);
            Assert.Contains("Segment Count = 2h", text);
            Assert.Contains("Module Reference Count = 2h", text);
        }

        [Fact]
        public void TablesShowEveryTable()
        {
            OpenSample();
            string text = Form.tablesTextBox.Text;
            Assert.Contains("01) 1:10h  E", text);
            Assert.Contains("02) 1:20h  E", text);
            Assert.Contains("Code Movable NoShare", text);
            Assert.Contains("8004h RT_MENU", text);
            Assert.Contains("#1: WEP", text);
            Assert.Contains("#2: SHOWABOUT", text);
            Assert.Contains("#1: KERNEL", text);
            Assert.Contains("#2: USER", text);
        }

        [Fact]
        public void SegmentsShowTheirRelocations()
        {
            OpenSample();
            string text = Form.segmentsTextBox.Text;
            Assert.Contains("Segment 1 (Code): 3 Relocs", text);
            Assert.Contains("Segment 2 (Data): 0 Relocs", text);
            Assert.Contains("RelocType: ImportedOrdinal", text);
            Assert.Contains("FunctionOrdinal: 3", text);
            Assert.Contains("RelocType: ImportedName", text);
            Assert.Contains("RelocType: InternalReference", text);
            Assert.Contains("SegmentOffset: 20h", text);
        }

        [Fact]
        public void ExportsShowOrdinalsAndNames()
        {
            OpenSample();
            Assert.Contains("    1  WEP", Form.exportsTextBox.Text);
            Assert.Contains("    2  SHOWABOUT", Form.exportsTextBox.Text);
        }

        [Fact]
        public void ImportsAreResolvedFromModulesBesideTheFile()
        {
            var kernel = new NeFile();
            kernel.ResidentNames.Add(new KeyValuePair<string, ushort>("GETVERSION", 3));
            // Module files sit in the same folder as the opened program; the KERNEL reference is
            // expected to resolve to KRNL386.exe and USER to USER.dll.
            Write("KRNL386.exe", kernel.Build());
            var user = new NeFile();
            user.NonResidentNames.Add(new KeyValuePair<string, ushort>("MessageBox", 1));
            Write("USER.dll", user.Build());

            OpenSample();

            string text = Form.importsTextBox.Text;
            // GETVERSION comes from the resident names and MessageBox from the non-resident names,
            // so both name tables of a referenced module are searched.
            Assert.Contains("KERNEL           3  GETVERSION", text);
            Assert.Contains("USER             1  MessageBox", text);
        }

        [Fact]
        public void HexViewScrollsAndSelectsByClickAndDrag()
        {
            string path = OpenSample();
            var hex = Form.binaryViewerControl1;
            Assert.Equal(File.ReadAllBytes(path), hex.Data);
            Draw(hex);

            // A wheel notch down moves three rows; a click in the address column selects the first
            // byte of the row.
            Raise(hex, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120));
            Draw(hex);
            Raise(hex, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 6, 0));
            // After the three-row scroll the top row starts at byte 48 (3 × 16), so a click at y =
            // 6 selects it.
            Assert.Equal(48, hex.SelectionStart);
            Assert.Equal(1, hex.SelectionLength);

            Raise(hex, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 10, 100, 0));
            Raise(hex, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 10, 100, 0));
            Assert.True(hex.SelectionLength > 16);
            // Dragging straight down keeps the same column, so the inclusive selection spans whole
            // rows plus one byte, e.g. from 48 to 80 gives 33.
            Assert.Equal(1, hex.SelectionLength % 16);
        }

        [Fact]
        public void ResourcesOfEachKindAreLoadedAndDrawn()
        {
            OpenSample();
            var resources = Form.resourceViewerControl1.Resources;

            var menu = resources.OfType<NeFormat.CMenuResource>().Single();
            Assert.Equal(new[] { "&File", "&Edit", "&Help" }, menu.RootItem.Children.Select(i => i.Name));
            Assert.Equal("World", resources.OfType<NeFormat.CStringResource>().Single().Strings[2]);
            var accelerators = resources.OfType<NeFormat.CAcceleratorResource>().Single().Accelerators;
            Assert.Equal(new[] { "<CTRL> O", "<ALT> F4" }, accelerators.Select(a => a.ToString()));
            Assert.Equal("About Sample", resources.OfType<NeFormat.CDialogResource>().Single().Caption);
            var icon = resources.OfType<NeFormat.CIconResource>().Single();
            // Expected pixels follow the XOR rows of IconBytes; the mask keeps all four pixels
            // opaque.
            var row = new[] { Color.Black, Color.White, Color.Black, Color.Black }.Select(c => c.ToArgb());
            for (int y = 0; y < 4; y++)
                Assert.Equal(row, Enumerable.Range(0, 4).Select(x => icon.IconImage.GetPixel(x, y).ToArgb()));

            // The resource view's drawing is expected to contain Bisque somewhere among the
            // sampled pixels.
            Assert.Contains(Color.Bisque.ToArgb(), Colors(Draw(Form.resourceViewerControl1)).Select(c => c.ToArgb()));
        }

        [Fact]
        public void ResourceViewScrollsByTheWheel()
        {
            var file = Sample();
            for (int i = 0; i < 20; i++)
                file.Resources.Add(file.Resources[1]);
            Form.OpenFile(Write("MANY.EXE", file.Build()));
            var view = Form.resourceViewerControl1;

            var before = Colors(Draw(view));
            Raise(view, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120));
            var after = Colors(Draw(view));

            // Only a change in the sampled pixels is checked, not the scroll distance.
            Assert.NotEqual(before, after);
        }

        [Fact]
        public void SegmentLayoutMapShowsCodeDataAndRelocations()
        {
            OpenSample();
            var regions = Form.segmentLayoutVisualizerControl1.MemoryLayout.Regions;
            // The layout starts with the DOS stub region, then one region per segment in file
            // order.
            Assert.Equal(new[] { NeFormat.CMemoryLayout.SegmentType.DosBox, NeFormat.CMemoryLayout.SegmentType.Code, NeFormat.CMemoryLayout.SegmentType.Data }, regions.Select(r => r.Type).ToArray());

            var colors = Colors(Draw(Form.segmentLayoutVisualizerControl1));
            // Three colour ranges are checked, the last an exact pure red, each needing at least
            // one sampled pixel.
            Assert.Contains(colors, c => c.G > 150 && c.R < 60 && c.B < 80);
            Assert.Contains(colors, c => c.B > 150 && c.R < 80);
            Assert.Contains(colors, c => c.R == 255 && c.G == 0 && c.B == 0);
        }
    }
}
