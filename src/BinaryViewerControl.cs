/*
 * Draws a byte array as a hex dump with an address column, a hex column and a character column,
 * scrolled one row at a time by a vertical scroll bar, and lets the user select a byte range with
 * the mouse. Setting Data resets the scroll position and marks the layout for measuring. The next
 * Paint measures the font, places the columns, draws the rows from Origin and shades the
 * selection. Mouse handlers map points to offsets through GetOffsetAtLocation, which uses the
 * column positions and Origin left by the last Paint, so it returns -1 until a Paint with data has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace Win16NewExecutableFormatViewer
{
	public partial class BinaryViewerControl : UserControl
	{
		/// <summary>
		/// Set when Data changes so that Paint recomputes LargeChange once the row height is known.
		/// </summary>
		private bool ScrollDirty = false;
		byte[] _Data;
		bool LayoutDirty = true;
		/// <summary>
		/// Column the selection began in: 3 address, 2 hex, 1 character, 0 when set from code.
		/// </summary>
		int _SelectionArea = 0;
		int _SelectionStart = 0;
		/// <summary>
		/// Positive lengths count forward from the start byte, including it; a backward drag stores
		/// a negative length (see MouseMove).
		/// </summary>
		int _SelectionLength = 0;
		public List<HighlightRegion> Highlights = new List<HighlightRegion>();

		public class HighlightRegion
		{
			public int Start;
			public int Length;
			public Color Color;
		}

		public byte[] Data
		{
			get
			{
				return _Data;
			}
			set
			{
				_Data = value;
				LayoutDirty = true;
				// Maximum is the row count plus one; 100 bytes at 16 per row gives 100 / 16 + 1 =
				// 7, and null data gives 1. The LargeChange of 10 is provisional until Paint
				// replaces it.
				vScrollBar1.Maximum = ((Data ?? new byte[0]).Length / DisplayWidth) + 1;
				vScrollBar1.Value = 0;
				vScrollBar1.LargeChange = 10;
				ScrollDirty = true;
			}
		}

		/// <summary>
		/// Setting this from code clears the area marker and repaints; the mouse handlers write the
		/// backing fields directly.
		/// </summary>
		public int SelectionStart
		{
			get
			{
				return _SelectionStart;
			}
			set
			{
				_SelectionStart = value;
				_SelectionArea = 0;
				Invalidate();
			}
		}

		public int SelectionLength
		{
			get
			{
				return _SelectionLength;
			}
			set
			{
				_SelectionLength = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Bytes per row; every row and offset conversion divides by it. The pixel layout fields
		/// below are filled by Paint, and Origin is the offset of the top visible row.
		/// </summary>
		int DisplayWidth = 16;
		int Origin = 0;
		int YInc;
		int AddressX;
		int HexX;
		int CharX;
		int AddressWidth;
		int HexWidth;
		int CharWidth;
		int HexXInc;
		int CharXInc;
		Brush SelectionBrush;
		Brush SelectionBrush2;

		public BinaryViewerControl()
		{
			InitializeComponent();
			MouseWheel += new MouseEventHandler(BinaryViewerControl_MouseWheel);
			SetStyle(ControlStyles.UserPaint | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SelectionBrush = new SolidBrush(Color.FromArgb(64, Color.Yellow));
			SelectionBrush2 = new SolidBrush(Color.FromArgb(64, Color.Purple));
			SelectionStart = 0x204;
			SelectionLength = 1;
		}

		void BinaryViewerControl_MouseWheel(object sender, MouseEventArgs e)
		{
			// Each wheel notch moves three rows whatever the delta's size; the upper bound Maximum
			// - LargeChange + 1 is the highest value the bar reaches by dragging. Setting Value
			// raises ValueChanged, which repaints.
			vScrollBar1.Value = Utility.Clip(vScrollBar1.Value - (e.Delta > 0 ? 3 : -3), vScrollBar1.Minimum, vScrollBar1.Maximum - vScrollBar1.LargeChange + 1);
		}

		private void BinaryViewerControl_Paint(object sender, PaintEventArgs e)
		{
			if (Data == null)
				return;
			// Scroll value 3 gives Origin 48.
			Origin = vScrollBar1.Value * DisplayWidth;
			if (LayoutDirty)
			{
				// A hex cell is as wide as "00" and a character cell half that: if "00" measures
				// 15.2 px, HexXInc is 16, CharXInc 8 and HexWidth 256.
				var size = e.Graphics.MeasureString("00", Font);
				HexXInc = (int)Math.Ceiling(size.Width);
				CharXInc = (int)Math.Ceiling(size.Width * 0.5);
				YInc = (int)Math.Ceiling(size.Height);
				AddressX = 5;
				AddressWidth = (int)Math.Ceiling(e.Graphics.MeasureString("0000 0000", Font).Width);
				HexX = AddressX + AddressWidth + 10;
				HexWidth = HexXInc * DisplayWidth;
				CharX = HexX + HexWidth + 10;
				CharWidth = CharXInc * DisplayWidth;
			}
			var shouldHighlight = SelectionLength != 0 && SelectionStart >= 0;
			var SelectionOriginRow = Origin / DisplayWidth;
			// The lower end is clamped to 0, and a negative length N becomes -N + 1: start 20,
			// length -3 gives start 17, length 4, covering bytes 17 to 20.
			var SelectedStart = Math.Max(0, Math.Min(SelectionStart, SelectionStart + SelectionLength));
			var SelectedLength = SelectionLength;
			if (SelectedLength < 0)
				SelectedLength = -SelectedLength + 1;
			// Rows are relative to the top visible row and the end column is exclusive: start 17,
			// length 4 with Origin 0 gives row 1, columns 1 to 5.
			var SelectedRowStart = (SelectedStart / DisplayWidth) - SelectionOriginRow;
			var SelectedColumnStart = SelectedStart % DisplayWidth;
			var SelectedRowEnd = ((SelectedStart + SelectedLength) / DisplayWidth) - SelectionOriginRow;
			var SelectedColumnEnd = (SelectedStart + SelectedLength) % DisplayWidth;
			var CurrentOffset = Origin;
			var y = 5;
			var bottom = ClientRectangle.Height - 10;
			var index = Origin;
			var maxindex = Data.Length;
			var currentrow = 0;
			while (y < bottom && index < maxindex)
			{
				var xhex = HexX;
				var xchar = CharX;
				// The address is eight hex digits split four and four, so offset 0x1230 shows as
				// "0000 1230".
				e.Graphics.DrawString(CurrentOffset.ToString("X8").Insert(4, " "), Font, Brushes.DarkGray, AddressX, y);
				for (int x = 0; x < DisplayWidth && index < maxindex; ++index, ++x)
				{
					e.Graphics.DrawString(Data[index].ToString("X2"), Font, Brushes.Black, xhex, y);
					xhex += HexXInc;
					e.Graphics.DrawString(((char)Data[index]).ToString(), Font, Brushes.Black, xchar, y);
					xchar += CharXInc;
				}
				// The first selected row is shaded to the row's end, or only to the end column
				// when the selection fits in one row; middle rows are shaded fully and the last
				// row up to the end column.
				if (shouldHighlight)
				{
					if (SelectedRowStart == currentrow)
					{
						if (SelectedRowStart != SelectedRowEnd)
						{
							e.Graphics.FillRectangle(SelectionBrush, HexX + HexXInc * SelectedColumnStart, y, HexXInc * (DisplayWidth - SelectedColumnStart), YInc);
							e.Graphics.FillRectangle(SelectionBrush, CharX + CharXInc * SelectedColumnStart, y, CharXInc * (DisplayWidth - SelectedColumnStart), YInc);
						}
						else
						{
							e.Graphics.FillRectangle(SelectionBrush, HexX + HexXInc * SelectedColumnStart, y, HexXInc * (SelectedColumnEnd - SelectedColumnStart), YInc);
							e.Graphics.FillRectangle(SelectionBrush, CharX + CharXInc * SelectedColumnStart, y, CharXInc * (SelectedColumnEnd - SelectedColumnStart), YInc);
						}
					}
					else if (SelectedRowStart < currentrow && SelectedRowEnd > currentrow)
					{
						e.Graphics.FillRectangle(SelectionBrush, HexX, y, HexXInc * DisplayWidth, YInc);
						e.Graphics.FillRectangle(SelectionBrush, CharX, y, CharXInc * DisplayWidth, YInc);
					}
					else if (SelectedRowEnd == currentrow)
					{
						e.Graphics.FillRectangle(SelectionBrush, HexX, y, HexXInc * SelectedColumnEnd, YInc);
						e.Graphics.FillRectangle(SelectionBrush, CharX, y, CharXInc * SelectedColumnEnd, YInc);
					}
				}
				y += YInc;
				CurrentOffset += DisplayWidth;
				currentrow++;
			}
			if (ScrollDirty)
				vScrollBar1.LargeChange = (ClientRectangle.Height / YInc) + 1;
		}

		private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
		{
		}

		private void vScrollBar1_ValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void BinaryViewerControl_SizeChanged(object sender, EventArgs e)
		{
			LayoutDirty = true;
		}

		bool Dragging = false;

		private void BinaryViewerControl_MouseDown(object sender, MouseEventArgs e)
		{
			int SelectionArea;
			var offset = GetOffsetAtLocation(e.X, e.Y, out SelectionArea);
			Dragging = true;
			// A press starts a drag and resets to a one-byte selection at the clicked offset,
			// repainting only if that changes anything.
			if (_SelectionStart != offset || _SelectionLength != 1)
			{
				_SelectionArea = SelectionArea;
				_SelectionStart = offset;
				_SelectionLength = 1;
				Invalidate();
			}
		}

		private void BinaryViewerControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (Dragging)
			{
				int SelectionArea;
				var offset = GetOffsetAtLocation(e.X, e.Y, out SelectionArea);
				// Dragging from 10 to 13 gives 4 and staying on 10 gives 1; moving back to 7 gives
				// -2, decremented to -3, which Paint shows as bytes 7 to 10.
				var length = offset - _SelectionStart + 1;
				if (length <= 0)
					length--;
				if (_SelectionStart != offset || _SelectionLength != length)
				{
					_SelectionLength = length;
					Invalidate();
				}
			}
		}

		private void BinaryViewerControl_MouseUp(object sender, MouseEventArgs e)
		{
			int SelectionArea;
			var offset = GetOffsetAtLocation(e.X, e.Y, out SelectionArea);
			// Release repeats the drag length calculation whether or not a drag was active, then
			// ends the drag.
			var length = offset - _SelectionStart + 1;
			if (length <= 0)
				length--;
			Dragging = false;
			if (_SelectionStart != offset || _SelectionLength != length)
			{
				_SelectionLength = length;
				Invalidate();
			}
		}

		int GetOffsetAtLocation(int X, int Y, out int SelectionArea)
		{
			SelectionArea = 0;
			if (Data == null || YInc == 0)
				return -1;
			Y -= 5;
			var selecteditem = -1;
			// The row is (Y minus the 5 px top margin) / YInc, plus Origin: with YInc 16, Y 40
			// gives row 2, so Origin 32 gives 64; a hex click at HexX + 35 then adds column 2 for
			// offset 66. Clicks in the address column return the row's first byte, clicks outside
			// all columns return -1, and offsets past the data become the last byte.
			var offset = ((Y / YInc) * DisplayWidth) + Origin;
			if (X > AddressX && X < (AddressX + AddressWidth))
			{
				SelectionArea = 3;
				selecteditem = offset;
			}
			else if (X > HexX && X < (HexX + HexWidth))
			{
				SelectionArea = 2;
				selecteditem = X - HexX;
				selecteditem /= HexXInc;
				selecteditem += offset;
			}
			else if (X > CharX && X < (CharX + CharWidth))
			{
				SelectionArea = 1;
				selecteditem = X - CharX;
				selecteditem /= CharXInc;
				selecteditem += offset;
			}
			if (selecteditem < 0)
				selecteditem = -1;
			if (selecteditem >= Data.Length)
				selecteditem = Data.Length - 1;
			return selecteditem;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
