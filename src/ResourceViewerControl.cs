/*
 * Custom-paints a vertically scrollable listing of parsed resources: a shaded header band per
 * resource, followed by details specific to menus, icons, strings, accelerators and dialogs. The
 * caller assigns the Resources field; assigning it does not by itself trigger a repaint. Every
 * painter receives the vertical cursor by ref and moves it below what it drew, and OutputString
 * advances the horizontal cursor, optionally starting a new line. Scrolling is measured in font
 * lines: wheel and scroll bar changes invalidate, and each paint recomputes the scroll bar's page
 * size and range from the height actually drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Win16NewExecutableFormatViewer
{
    partial class ResourceViewerControl : UserControl
    {
        public ResourceViewerControl()
        {
            InitializeComponent();
            MouseWheel += ResourceViewer_MouseWheel;
            // Double-buffered user painting done entirely in WM_PAINT keeps the full redraw on
            // every scroll step from flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        void ResourceViewer_MouseWheel(object sender, MouseEventArgs e)
        {
            // Wheel up moves three lines toward the top, wheel down three toward the bottom. The
            // upper clamp is Maximum - LargeChange + 1, the largest value the scroll bar itself
            // can reach: with Maximum 50 and LargeChange 20 it is 31.
            vScrollBar1.Value = Utility.Clip(vScrollBar1.Value - (e.Delta > 0 ? 3 : -3), vScrollBar1.Minimum, vScrollBar1.Maximum - vScrollBar1.LargeChange + 1);
        }

        /// <summary>
        /// While null, Paint draws nothing and leaves the scroll bar unchanged.
        /// </summary>
        public List<NeFormat.CResource> Resources = null;

        void vScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            // Only a repaint is needed, because Paint reads the scroll value directly.
            Invalidate();
        }

        /// <summary>
        /// Draws every resource top to bottom, starting the scroll value's number of font lines
        /// above the top. YPos is passed by ref so each painter advances the shared cursor below
        /// whatever it drew.
        /// </summary>
        void ResourceViewerControl_Paint(object sender, PaintEventArgs e)
        {
            if (null == Resources)
                return;

            // A 5 px top margin, shifted up by whole font lines: with value 4 and a 13 px font,
            // drawing starts at -47.
            int YPos = 5 - vScrollBar1.Value * Font.Height;
            foreach (var resource in Resources)
            {
                var typesize = e.Graphics.MeasureString(resource.HeaderItem.TypeIDName, this.Font);
                // The band is the measured type-name height plus 4 px, and the cursor then moves
                // past it plus a 3 px gap.
                e.Graphics.FillRectangle(Brushes.Bisque, 3, YPos, ClientRectangle.Width - 6, (int)Math.Ceiling(typesize.Height) + 4);
                e.Graphics.DrawString(resource.HeaderItem.TypeIDName, this.Font, Brushes.Navy, 6, YPos + 1);
                YPos += ((int)Math.Ceiling(typesize.Height) + 4 + 3);

                // The type checks are independent, so a resource of none of these types shows only
                // its header band.
                if (resource is NeFormat.CMenuResource)
                    Paint_MenuResource(resource as NeFormat.CMenuResource, ref YPos, e.Graphics);
                if (resource is NeFormat.CIconResource)
                    Paint_IconResource(resource as NeFormat.CIconResource, ref YPos, e.Graphics);
                if (resource is NeFormat.CStringResource)
                    Paint_StringResource(resource as NeFormat.CStringResource, ref YPos, e.Graphics);
                if (resource is NeFormat.CAcceleratorResource)
                    Paint_AcceleratorResource(resource as NeFormat.CAcceleratorResource, ref YPos, e.Graphics);
                if (resource is NeFormat.CDialogResource)
                    Paint_DialogResource(resource as NeFormat.CDialogResource, ref YPos, e.Graphics);

            }

            // The range covers the height just drawn, in font lines, and a page is the lines that
            // fit in the window.
            vScrollBar1.LargeChange = Math.Max(1, ClientRectangle.Height / Font.Height);
            // Adding back the scrolled-off height keeps the range independent of the current
            // position: ending at YPos 400 with value 4 and a 13 px font gives (400 + 52) / 13 =
            // 34.
            vScrollBar1.Maximum = (YPos + vScrollBar1.Value * Font.Height) / Font.Height;
        }

        /// <summary>
        /// Prints caption, class name, position and size, menu name, style in hex and item count,
        /// one per line. Each line resets XPos to 6, and only its last piece passes IncYPos true.
        /// </summary>
        void Paint_DialogResource(NeFormat.CDialogResource dialog, ref int YPos, Graphics graphics)
        {
            int XPos = 6;

            OutputString(dialog.Caption, this.Font, Brushes.Navy, ref XPos, ref YPos, graphics, true);

            XPos = 6;

            OutputString(dialog.ClassName, this.Font, Brushes.Navy, ref XPos, ref YPos, graphics, true);

            XPos = 6;

            OutputString(dialog.x + ", " + dialog.y + ", " + dialog.cx + ", " + dialog.cy, this.Font, Brushes.Navy, ref XPos, ref YPos, graphics, true);

            XPos = 6;

            OutputString(dialog.MenuName, this.Font, Brushes.Navy, ref XPos, ref YPos, graphics, true);

            XPos = 6;

            OutputString("Flags/Style: ", this.Font, Brushes.Navy, ref XPos, ref YPos, graphics);
            OutputString("0x" + dialog.Style.ToString("X"), this.Font, Brushes.Navy, ref XPos, ref YPos, graphics, true);

            XPos = 6;

            OutputString("# items: ", this.Font, Brushes.Navy, ref XPos, ref YPos, graphics);
            OutputString(dialog.NumberOfItems.ToString(), this.Font, Brushes.Navy, ref XPos, ref YPos, graphics, true);

            // A 10 px gap separates the dialog from the next resource.
            YPos += 10;
        }

        /// <summary>
        /// Each accelerator takes one row: its flags are drawn first at x 150, then the key text
        /// from x 6 and the ID after it. Only the ID call moves YPos down, so all three share the
        /// row.
        /// </summary>
        void Paint_AcceleratorResource(NeFormat.CAcceleratorResource accelerators, ref int YPos, Graphics graphics)
        {
            foreach (var accelerator in accelerators.Accelerators)
            {
                int XPos = 150;
                string Text = accelerator.ToString();
                // An accelerator whose text is empty is skipped, flags and ID included.
                if (!string.IsNullOrEmpty(Text))
                {
                    if (accelerator.IsNoMenuHighlight)
                        OutputString("No Menu Highlight", this.Font, Brushes.Peru, ref XPos, ref YPos, graphics);
                    if (accelerator.IsEnd)
                        OutputString("End", this.Font, Brushes.Peru, ref XPos, ref YPos, graphics);

                    XPos = 6;
                    OutputString(Text, this.Font, Brushes.Navy, ref XPos, ref YPos, graphics);
                    OutputString(accelerator.ID.ToString(), this.Font, Brushes.DarkViolet, ref XPos, ref YPos, graphics, true);

                }
            }
            YPos += 4;
        }

        void Paint_StringResource(NeFormat.CStringResource strings, ref int YPos, Graphics graphics)
        {
            // ID counts every entry, empty ones too, so the number shown is the string's index in
            // Strings even where gaps are skipped.
            int ID = 0;
            foreach (var str in strings.Strings)
            {
                int XPos = 6;
                if (!string.IsNullOrEmpty(str))
                {
                    OutputString(ID.ToString("#0") + ":", this.Font, Brushes.Coral, ref XPos, ref YPos, graphics);
                    // The text starts at a fixed x of 30, however wide the index was.
                    XPos = 30;
                    OutputString(str, this.Font, Brushes.Navy, ref XPos, ref YPos, graphics, true);
                }
                ID++;
            }

            YPos += 4;
        }

        void Paint_MenuResource(NeFormat.CMenuResource menu, ref int YPos, Graphics graphics)
        {
            if (menu.RootItem == null)
            {
                var Text = "<none>";
                var size = graphics.MeasureString(Text, this.Font);
                graphics.DrawString(Text, this.Font, Brushes.Black, 6, YPos + 1);
                YPos += ((int)Math.Ceiling(size.Height) + 4 + 1);
            }
            else
            {
                foreach (var item in menu.RootItem.Children)
                    Paint_MenuItem(item, ref YPos, graphics);
            }

            YPos += 4;
        }

        /// <summary>
        /// Draws one item and then its subtree, indenting 12 px per level: depth 2 starts at x 30.
        /// </summary>
        void Paint_MenuItem(NeFormat.CMenuResource.CMenuItem menuitem, ref int YPos, Graphics graphics, int Depth = 0)
        {
            // An empty name marks a separator, drawn as a 60 px gray rule with a 5 px advance
            // instead of a text row.
            if (menuitem.Name != "")
            {
                int XPos = 6 + Depth * 12;
                var size = graphics.MeasureString(menuitem.Name, this.Font);
                graphics.DrawString(menuitem.Name, this.Font, menuitem.IsGrayed ? Brushes.Gray : Brushes.Black, XPos, YPos + 1);
                XPos += (int)Math.Ceiling(size.Width);
                // An ID of 0 is not printed; otherwise it sits 15 px right of the name, with 10 px
                // after it.
                if (menuitem.MenuId != 0)
                {
                    XPos += 15;
                    OutputString(menuitem.MenuId.ToString(), this.Font, Brushes.BlueViolet, ref XPos, ref YPos, graphics);
                    XPos += 10;
                }
                if (menuitem.IsEnd)
                    OutputString("End ", this.Font, Brushes.BurlyWood, ref XPos, ref YPos, graphics);
                if (menuitem.IsGrayed)
                    OutputString("Grayed ", this.Font, Brushes.BurlyWood, ref XPos, ref YPos, graphics);
                if (menuitem.IsPopup)
                    OutputString("Popup ", this.Font, Brushes.BurlyWood, ref XPos, ref YPos, graphics);
                if (menuitem.IsChecked)
                    OutputString("Checked ", this.Font, Brushes.BurlyWood, ref XPos, ref YPos, graphics);

                // The row height comes from the name alone, plus 5 px; the flag words on the same
                // row do not change it.
                YPos += ((int)Math.Ceiling(size.Height) + 4 + 1);
            }
            else
            {
                graphics.DrawLine(Pens.Gray, 6 + Depth * 12, YPos, 6 + Depth * 12 + 60, YPos);
                YPos += 5;
            }
            // Children go one level deeper than this item, separators included.
            Depth++;
            foreach (var item in menuitem.Children)
                Paint_MenuItem(item, ref YPos, graphics, Depth);
        }

        /// <summary>
        /// Text is drawn 1 px below YPos. XPos always advances by the rounded-up width, while YPos
        /// moves by the rounded-up height only when IncYPos is set, with no extra padding.
        /// </summary>
        void OutputString(string Value, Font Font, Brush Brush, ref int XPos, ref int YPos, Graphics graphics, bool IncYPos = false)
        {
            var size = graphics.MeasureString(Value, Font);
            graphics.DrawString(Value, Font, Brush, XPos, YPos + 1);
            XPos += (int)Math.Ceiling(size.Width);
            if (IncYPos)
                YPos += ((int)Math.Ceiling(size.Height));
        }

        /// <summary>
        /// One line gives width, height, bit count and planes. Below it, the AND mask, XOR mask and
        /// composed image sit side by side with 10 px gaps, and the cursor drops by the tallest of
        /// the three.
        /// </summary>
        void Paint_IconResource(NeFormat.CIconResource icon, ref int YPos, Graphics graphics)
        {
            int XPos = 6;
            OutputString("Size: ", this.Font, Brushes.DarkBlue, ref XPos, ref YPos, graphics);
            OutputString(icon.Width.ToString(), this.Font, Brushes.Black, ref XPos, ref YPos, graphics);
            XPos += 3;
            OutputString(icon.Height.ToString(), this.Font, Brushes.Black, ref XPos, ref YPos, graphics);

            XPos += 10;

            OutputString(icon.BitCount.ToString() + " bpp", this.Font, Brushes.DarkRed, ref XPos, ref YPos, graphics);

            XPos += 10;

            OutputString(icon.Planes.ToString() + " planes", this.Font, Brushes.DarkRed, ref XPos, ref YPos, graphics, true);

            YPos += 3;

            // Any exception while drawing the images, a null image included, skips the remaining
            // images and their height, leaving only the 4 px gap.
            try
            {
                graphics.DrawImage(icon.AndMaskImage, 6, YPos);

                graphics.DrawImage(icon.XorMaskImage, 16 + icon.AndMaskImage.Width, YPos);
                graphics.DrawImage(icon.IconImage, 26 + icon.AndMaskImage.Width + icon.XorMaskImage.Width, YPos);

                YPos += Math.Max(Math.Max(icon.AndMaskImage.Height, icon.XorMaskImage.Height), icon.IconImage.Height);
            }
            catch { }

            YPos += 4;
        }

    }
}
