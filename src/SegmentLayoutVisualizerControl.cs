/*
 * Draws the first 640 KB of memory as a 40 by 20 grid of cells, each standing for 640 * 1024 / 800
 * = 819.2 bytes. GetSegmentArray turns the regions of the caller-assigned MemoryLayout into one
 * integer per cell. The low byte of that integer is the kind (0 reserved, 1 DosBox, 2 code, 3
 * data), 0x100 marks a cell holding an external relocation, and 0x1000 picks the alternate shade
 * for every other region. Paint sizes the grid to the window and fills cells in a checkerboard of
 * paired colors. It then marks relocation cells in red, overlays grid lines and centers a DOSBox
 * label over the DosBox cells.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Win16NewExecutableFormatViewer
{
    partial class SegmentLayoutVisualizerControl : UserControl
    {
        /// <summary>
        /// Changing these changes the bytes per cell, which GetSegmentArray derives from their
        /// product.
        /// </summary>
        int XCellCount = 40;
        int YCellCount = 20;

        public SegmentLayoutVisualizerControl()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Colors come in pairs for the checkerboard: 0-1 DosBox, 2-3 and 4-5 code, 6-7 and 8-9
        /// data. The second pair of code and data is chosen by the 0x1000 bit.
        /// </summary>
        Color[] Colors = new Color[]{
            Color.FromArgb(144,74,40),
            Color.FromArgb(170,99,66),

            Color.FromArgb(25,163,10),
            Color.FromArgb(51,188,35),
            Color.FromArgb(19,209,44),
            Color.FromArgb(44,234,70),

            Color.FromArgb(52,31,155),
            Color.FromArgb(78,56,180),
            Color.FromArgb(10,120,163),
            Color.FromArgb(35,145,188)
        };

        public NeFormat.CMemoryLayout MemoryLayout = new NeFormat.CMemoryLayout();
        /// <summary>
        /// Both are recomputed at the start of every paint.
        /// </summary>
        float Increment;
        RectangleF SegmentRect;

        void SegmentLayoutVisualizerControl_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawString("Segment Layout: ", this.Font, Brushes.Navy, 3, 3);
            // Both divisions are integer, so cells are whole pixels: a 406 by 250 client area
            // gives min(400 / 40, 200 / 20) = 10. Heights under 70 make the second term 10 / 20 =
            // 0, so the cells shrink to zero size.
            Increment = Math.Min((this.ClientRectangle.Width - 6) / XCellCount, Math.Max(10, this.ClientRectangle.Height - 50) / YCellCount);

            // Centered horizontally, starting 25 px down, below the title text.
            SegmentRect = new Rectangle((int)Math.Ceiling((this.ClientRectangle.Width - XCellCount * Increment) / 2), 25, (int)Math.Ceiling(XCellCount * Increment), (int)Math.Ceiling(YCellCount * Increment));
            using (var background = new SolidBrush(Color.FromArgb(182, 149, 194)))
                e.Graphics.FillRectangle(background, SegmentRect);

            float XIncrement = Increment;
            float YIncrement = Increment;

            float XPos = SegmentRect.Left;
            float YPos = SegmentRect.Top;

            var array = GetSegmentArray();

            int column = 0;
            int row = 0;

            // Toggled after every cell so that neighbours alternate between the two colors of a
            // pair.
            bool FlipColors = true;

            // With an even column count, a full row of toggles returns the flag to its start
            // value, so it is toggled once more at each row break to keep the checkerboard offset.
            // With an odd count, the row already ends offset.
            bool EvenCells = (XCellCount & 1) == 0;

            // These track the horizontal span of DosBox cells for centering the label. They start
            // inverted so that the first DosBox cell sets both.
            int StartXPos = this.ClientRectangle.Width;
            int EndXPos = 0;

            foreach (var item in array)
            {
                // DosBox cells ignore this offset and always use colors 0 and 1.
                int StyleOffset = ((item & 0x1000) > 0) ? 2 : 0;

                Color color = Color.Empty;

                switch (item & 0xFF)
                {
                    case 1:
                        color = FlipColors ? Colors[0] : Colors[1];

                        if (XPos < StartXPos) StartXPos = (int)XPos;
                        if ((XPos + XIncrement) > EndXPos) EndXPos = (int)(XPos + XIncrement);
                        break;
                    case 2:
                        color = FlipColors ? Colors[2 + StyleOffset] : Colors[3 + StyleOffset];
                        break;
                    case 3:
                        color = FlipColors ? Colors[6 + StyleOffset] : Colors[7 + StyleOffset];
                        break;
                }
                // Reserved cells, kind 0, get no fill and show the background.
                if (color != Color.Empty)
                    using (var brush = new SolidBrush(color))
                        e.Graphics.FillRectangle(brush, XPos, YPos, XIncrement, YIncrement);

                if ((item & 0x100) > 0)
                {
                    // The red marker fills the lower-right quarter of the cell, less 3 px each
                    // way.
                    e.Graphics.FillRectangle(Brushes.Red, XPos + XIncrement / 2, YPos + YIncrement / 2, XIncrement / 2 - 3, YIncrement / 2 - 3);
                    e.Graphics.DrawRectangle(Pens.WhiteSmoke, XPos + XIncrement / 2, YPos + YIncrement / 2, XIncrement / 2 - 3, YIncrement / 2 - 3);
                }
                FlipColors = !FlipColors;
                column++;
                if (column >= XCellCount)
                {
                    row++;
                    // Stops once every row is filled.
                    if (row >= YCellCount)
                        break;

                    column = 0;
                    XPos = SegmentRect.Left;
                    YPos += YIncrement;
                    if (EvenCells)
                        FlipColors = !FlipColors;
                }
                else
                {
                    XPos += XIncrement;
                }
            }

            XPos = SegmentRect.Left;
            YPos = SegmentRect.Top;
            // N cells need N + 1 lines.
            for (int i = 0; i < XCellCount + 1; i++)
            {
                e.Graphics.DrawLine(Pens.Wheat, XPos, SegmentRect.Top, XPos, SegmentRect.Bottom);
                XPos += XIncrement;
            }
            for (int i = 0; i < YCellCount + 1; i++)
            {
                e.Graphics.DrawLine(Pens.Wheat, SegmentRect.Left, YPos, SegmentRect.Right, YPos);
                YPos += YIncrement;
            }

            var Text = "DOSBox";
            var size = e.Graphics.MeasureString(Text, this.Font);
            XPos = StartXPos + (EndXPos - StartXPos - size.Width) / 2;
            // The label is centered vertically on the first row.
            YPos = SegmentRect.Top + (Increment - size.Height) / 2;
            // Four white copies offset by 1 px form an outline behind the dark label drawn last.
            e.Graphics.DrawString(Text, Font, Brushes.White, XPos - 1, YPos - 1);
            e.Graphics.DrawString(Text, Font, Brushes.White, XPos - 1, YPos + 1);
            e.Graphics.DrawString(Text, Font, Brushes.White, XPos + 1, YPos - 1);
            e.Graphics.DrawString(Text, Font, Brushes.White, XPos + 1, YPos + 1);
            using (var label = new SolidBrush(Color.FromArgb(48, 25, 14)))
                e.Graphics.DrawString(Text, Font, label, XPos, YPos);
        }

        /// <summary>
        /// Assumes Regions are in ascending address order and contiguous from address 0. Cells are
        /// handed out sequentially, and a cell belongs to the current region while the region's end
        /// lies past the cell's start. Until a layout is set, the empty one gives an empty grid.
        /// </summary>
        int[] GetSegmentArray()
        {
            // With the 40 by 20 grid, this is 819.2 bytes per cell.
            float BytesPerCell = 640f * 1024 / (XCellCount * YCellCount);

            float EndBlock = 640 * 1024;

            int[] array = new int[XCellCount * YCellCount];

            float RegionAddress = 0;
            int AddressPos = 0;

            bool regflip = true;

            foreach (var region in MemoryLayout.Regions)
            {
                // Starts true and flips before use, so the first region has no 0x1000 bit, the
                // second has it, and so on.
                regflip = !regflip;

                int CellType = 0;

                switch (region.Type)
                {
                    case NeFormat.CMemoryLayout.SegmentType.Reserved:
                        CellType = 0;
                        break;
                    case NeFormat.CMemoryLayout.SegmentType.DosBox:
                        CellType = 1;
                        break;
                    case NeFormat.CMemoryLayout.SegmentType.Code:
                        CellType = 2;
                        break;
                    case NeFormat.CMemoryLayout.SegmentType.Data:
                        CellType = 3;
                        break;
                }
                // Fills cells while the cell's start is below the region's end, so a region ending
                // inside a cell still claims that whole cell. A region ending at 1000 takes cells
                // 0 and 1, and the next region starts at cell 2 (address 1638.4). A region ending
                // at or before the current address gets no cells.
                while (AddressPos < array.Length && RegionAddress < EndBlock && region.RegionEnd > RegionAddress)
                {
                    array[AddressPos] = CellType;
                    if (regflip)
                        array[AddressPos] += 4096;
                    var EndAddress = RegionAddress + BytesPerCell;

                    foreach (var fixup in region.ExternalRelocAddrs)
                    {
                        // Relocation entries are offsets from the region's start; a cell is
                        // flagged when one falls within [RegionAddress, EndAddress).
                        var XAddr = region.RegionStart + fixup;
                        if (XAddr >= RegionAddress && XAddr < EndAddress)
                        {
                            array[AddressPos] += 256;
                            // Stopping at the first match adds 0x100 at most once, keeping the
                            // flag a single bit that Paint can test.
                            break;
                        }
                    }

                    RegionAddress = EndAddress;
                    AddressPos++;
                }
                // Once 640 KB is covered, later regions are ignored.
                if (RegionAddress >= EndBlock)
                    break;
            }
            return array;
        }

        /// <summary>
        /// Builds a fixed grid in the same encoding, with no alternate-shade bits: DosBox cells up
        /// to address 8192, then code and data cells alternating at the listed boundaries.
        /// </summary>
        int[] GetSegmentArray_SampleData()
        {
            float BytesPerCell = 640f * 1024 / (XCellCount * YCellCount);

            int[] array = new int[XCellCount * YCellCount];
            int DosBoxEnd = 8192;

            int ArrayPos = 0;

            int ArrayLen = array.Length;

            float Addr = 0;

            // 8192 / 819.2 gives exactly 10 DosBox cells.
            while (Addr < DosBoxEnd)
            {
                array[ArrayPos++] = 1;
                Addr += BytesPerCell;
            }

            // Code, Data
            int[] AddressArray = new int[] { 
                194560,
                256000,
                368640,
                419840 };

            int[] IDArray = new int[] { 2, 3, 2, 3 };

            int AddressPos = 0;
            int AddressLen = AddressArray.Length;

            while (ArrayPos < ArrayLen && AddressPos < AddressLen)
            {
                // A boundary that falls before the next cell's end moves on to the next kind
                // instead of filling a cell. Once all boundaries are passed, the loop ends and the
                // remaining cells stay 0.
                if (AddressArray[AddressPos] < Addr + BytesPerCell)
                {
                    AddressPos++;
                    continue;
                }

                Addr += BytesPerCell;

                array[ArrayPos++] = IDArray[AddressPos];

                if (IDArray[AddressPos] == 2)
                {
                    // ArrayPos is already past the written cell, so this tests its 1-based
                    // position: code cells at positions divisible by 7 or 11 get the relocation
                    // flag.
                    if (ArrayPos % 7 == 0 ||
                        ArrayPos % 11 == 0)
                        array[ArrayPos - 1] += 256;
                }
            }

            return array;
        }
    }
}
