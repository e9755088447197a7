/*
 * Each test describes an NE file with NeFile, builds it, loads it through the shared Load helper
 * and checks one part of what NeFormat parsed. Load fails the test on any parse error before the
 * other assertions run, so a failure there points at loading rather than at the value being
 * checked. The cases cover stub text, entry-table ordinal numbering, segment placement under a
 * non-default alignment, which segments have relocations read, segment flag names and the menu
 * resource tree.
 */
using System.Linq;
using Xunit;

namespace Win16NewExecutableFormatViewer.Tests
{
    public class NeFormatTests
    {
        static NeFormat Load(NeFile File)
        {
            var ne = new NeFormat();
            ne.Load(File.Build());
            Assert.Empty(ne.Errors);
            return ne;
        }

        [Fact]
        public void StubTextKeepsAllPrintableAscii()
        {
            // The message holds punctuation from across the printable range, and the expected text
            // ends with the '$' terminator but without the CR LF written before it.
            var file = new NeFile { StubMessage = "Sorry, this program requires Microsoft Windows; try xyz {|} ~." };
            Assert.Equal("Sorry, this program requires Microsoft Windows; try xyz {|} ~.$", Load(file).MzHeader.ToString());
        }

        [Fact]
        public void EntryTableSkipsUnusedOrdinalsAndReadsConstantsAndOn()
        {
            var file = new NeFile { EntryTable = new byte[] { 2, 1, 1, 0x10, 0, 1, 0x20, 0, 3, 0, 1, 0xFE, 1, 0x34, 0x12, 1, 1, 1, 0x30, 0, 0, 0 } };
            var entries = Load(file).EntryTable.EntryTable;
            // The gap between 2 and 6 shows that ordinals with no entry are counted but not
            // listed.
            Assert.Equal(new[] { 1, 2, 6, 7 }, entries.Select(e => e.Index));
            // entries[2] is ordinal 6 and entries[3] is ordinal 7, since the list holds only used
            // ordinals.
            Assert.Equal(0x1234, entries[2].SegmentOffset);
            Assert.Equal(0x30, entries[3].SegmentOffset);
        }

        [Fact]
        public void SegmentsAreFoundWithTheHeadersAlignmentShift()
        {
            // AlignShift 9 makes the sector unit 512 bytes, so segments land on 512-byte
            // boundaries instead of the default 16.
            var file = new NeFile { AlignShift = 9 };
            var code = new NeFile.Segment { Flags = 0x0100, Data = Enumerable.Range(1, 40).Select(i => (byte)i).ToArray() };
            // A type 0 record with B = 0x34 must print that offset in hex with an h suffix.
            code.Relocs.Add(new NeFile.Reloc { Type = 0, Offset = 0x12, A = 2, B = 0x34 });
            file.Segments.Add(code);
            file.Segments.Add(new NeFile.Segment { Flags = 0x0001, Data = new byte[] { 0xAA, 0xBB } });

            var ne = Load(file);

            Assert.Equal(0, ne.SegmentTable.SegmentTable[0].FileOffset % 512);
            Assert.Equal(code.Data, ne.Segments[0].Data);
            Assert.Equal(0x12, ne.Segments[0].Relocs.Single().Offset);
            Assert.Contains("SegmentOffset: 34h", ne.Segments[0].Relocs.Single().ToString());
            Assert.Equal(new byte[] { 0xAA, 0xBB }, ne.Segments[1].Data);
        }

        [Fact]
        public void RelocationsAreReadExactlyForSegmentsFlaggedWithThem()
        {
            var file = new NeFile();
            file.Modules.Add("KERNEL");
            // The first segment has no 0x100 bit and no records. The third combines 0x100 with
            // another flag bit and must still have its record read.
            file.Segments.Add(new NeFile.Segment { Flags = 0x0000, Data = new byte[] { 1, 0, 0, 0 } });
            var second = new NeFile.Segment { Flags = 0x0100, Data = new byte[] { 2, 0, 0, 0 } };
            second.Relocs.Add(new NeFile.Reloc { Type = 1, Offset = 0, A = 1, B = 5 });
            file.Segments.Add(second);
            var data = new NeFile.Segment { Flags = 0x0101, Data = new byte[] { 3, 0, 0, 0 } };
            data.Relocs.Add(new NeFile.Reloc { Type = 1, Offset = 2, A = 1, B = 6 });
            file.Segments.Add(data);

            var ne = Load(file);

            Assert.Empty(ne.Segments[0].Relocs);
            Assert.Equal(5, ne.Segments[1].Relocs.Single().FunctionOrdinal);
            Assert.Equal(6, ne.Segments[2].Relocs.Single().FunctionOrdinal);
            // Imports come out in segment order, one per relocation record in this file.
            Assert.Equal(new[] { 5, 6 }, ne.GetImports().Select(i => i.Ordinal));
        }

        [Fact]
        public void OnlyTheLoadedFlagShowsIsLoaded()
        {
            var file = new NeFile();
            // Flags 3 must print Data and LoaderAlloc but not IsLoaded, and flags 5 must print
            // IsLoaded, one segment per line.
            file.Segments.Add(new NeFile.Segment { Flags = 0x0003, Data = new byte[2] });
            file.Segments.Add(new NeFile.Segment { Flags = 0x0005, Data = new byte[2] });

            var lines = Load(file).SegmentTable.ToString().Split('\n');

            Assert.Contains("Data ", lines[0]);
            Assert.Contains("LoaderAlloc ", lines[0]);
            Assert.DoesNotContain("IsLoaded", lines[0]);
            Assert.Contains("IsLoaded ", lines[1]);
        }

        [Fact]
        public void MenuTreeKeepsPopupsAtTheirLevel()
        {
            var file = new NeFile();
            // The menu bytes are shared with the viewer tests, and the type value must make Load
            // produce a CMenuResource for the cast below.
            file.Resources.Add(new System.Collections.Generic.KeyValuePair<ushort, byte[]>(0x8004, ViewerTests.MenuBytes));

            var root = ((NeFormat.CMenuResource)Load(file).Resources.Single()).RootItem;

            Assert.Equal(new[] { "&File", "&Edit", "&Help" }, root.Children.Select(i => i.Name));
            var fileMenu = root.Children[0];
            Assert.Equal(new[] { "&Open...", "&Recent" }, fileMenu.Children.Select(i => i.Name));
            Assert.Equal(101, fileMenu.Children[0].MenuId);
            var recent = fileMenu.Children[1];
            // Recent is both a popup and the last item of File, so its two children must stay
            // under it rather than continue the File list.
            Assert.True(recent.IsPopup && recent.IsEnd);
            Assert.Equal(new[] { 111, 112 }, recent.Children.Select(i => i.MenuId));
            var edit = root.Children[1].Children;
            // The empty name is an entry between Undo and Wrap, and it still counts as a child of
            // Edit.
            Assert.Equal(new[] { "&Undo", "", "&Wrap" }, edit.Select(i => i.Name));
            Assert.True(edit[0].IsGrayed);
            Assert.True(edit[2].IsChecked && edit[2].IsEnd);
            Assert.Equal(301, root.Children[2].Children.Single().MenuId);
            // Help is the last top-level popup, and its single child has id 301.
            Assert.True(root.Children[2].IsEnd);
        }
    }
}
