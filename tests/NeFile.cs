/*
 * Assembles an NE image in one MemoryStream, writing the tables in file order and seeking back to
 * patch values that are known only later. Space for the NE header and the segment table is skipped
 * first. The resource entries, the module-reference table and the segment table entries are filled
 * in once the data they point at has been placed. The NE header itself is written last, when every
 * table offset is known. Bytes and WriteNames are helpers for encoding raw values and name lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Win16NewExecutableFormatViewer.Tests
{
    /// <summary>
    /// Builds a small NE file in memory: the MZ header with a stub message, the NE header, its
    /// tables, the segments with their relocation records, and the resources.
    /// </summary>
    class NeFile
    {
        /// <summary>
        /// One segment. Its Flags are copied into its table entry, and bit 0x100 decides whether
        /// Relocs are written after Data.
        /// </summary>
        public class Segment
        {
            public ushort Flags;
            public byte[] Data;
            public List<Reloc> Relocs = new List<Reloc>();
        }

        /// <summary>
        /// Type 1 takes module A and ordinal B, type 2 module A and Name, type 0 segment A and
        /// offset B.
        /// </summary>
        public class Reloc
        {
            public byte Type;
            public ushort Offset;
            public ushort A;
            public ushort B;
            public string Name;
        }

        public string StubMessage = "This program requires Microsoft Windows.";
        /// <summary>
        /// Segments start at multiples of 1 &lt;&lt; AlignShift bytes, and their table entries give
        /// the position in those units.
        /// </summary>
        public ushort AlignShift = 4;
        public List<Segment> Segments = new List<Segment>();
        /// <summary>
        /// Pairs of resource type and data. Entries with the same type are grouped into one type
        /// block, in order of first appearance.
        /// </summary>
        public List<KeyValuePair<ushort, byte[]>> Resources = new List<KeyValuePair<ushort, byte[]>>();
        /// <summary>
        /// Module names for the module-reference table, written in the order given.
        /// </summary>
        public List<string> Modules = new List<string>();
        public List<KeyValuePair<string, ushort>> ResidentNames = new List<KeyValuePair<string, ushort>>();
        public List<KeyValuePair<string, ushort>> NonResidentNames = new List<KeyValuePair<string, ushort>>();
        public byte[] EntryTable = { 0, 0 };

        public byte[] Build()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            byte[] stub = Encoding.ASCII.GetBytes(StubMessage + "\r\n$");
            // A multiple of 0x80, so the pointer's bytes are not printable stub text.
            int ne = (0x40 + stub.Length + 0x7F) & ~0x7F;

            w.Write((ushort)0x5A4D);
            // MemoryStream zero-fills the gaps left by these position jumps, so header fields that
            // are never written read as zero.
            ms.Position = 0x18;
            w.Write((ushort)0x40);
            ms.Position = 0x3C;
            // The NE header's file offset goes at 0x3C, where the MZ header keeps the new-header
            // pointer; the stub follows directly at 0x40.
            w.Write(ne);
            w.Write(stub);

            // Leaves 0x40 bytes for the NE header, which is written at the end, and puts the
            // segment table straight after it.
            ms.Position = ne + 0x40;
            int segtab = (int)ms.Position;
            // Eight bytes per segment are reserved here and filled in by the segment loop.
            ms.Position += 8 * Segments.Count;

            int rsrctab = (int)ms.Position;
            var resourceOffsets = new List<long>();
            var resources = Resources.GroupBy(r => r.Key).ToList();
            // The leading 4 matches the 16-byte units used below for each resource's length and,
            // later, its offset.
            w.Write((ushort)4);
            foreach (var type in resources)
            {
                w.Write(type.Key);
                w.Write((ushort)type.Count());
                w.Write(0);
                foreach (var resource in type)
                {
                    // Remembers where this entry's offset word is, so the data loop can patch it
                    // once the data has been placed.
                    resourceOffsets.Add(ms.Position);
                    w.Write((ushort)0);
                    // Length in 16-byte units, rounded up: 40 bytes give (40 + 15) >> 4 = 3.
                    w.Write((ushort)((resource.Value.Length + 15) >> 4));
                    w.Write((ushort)0x30);
                    w.Write((ushort)(0x8001 + resourceOffsets.Count));
                    w.Write(0);
                }
            }
            // A zero type word ends the type blocks.
            w.Write((ushort)0);
            w.Write((byte)0);

            int restab = (int)ms.Position;
            WriteNames(w, ResidentNames);

            // The imported-names table starts with an empty name, then the module names, then the
            // function names of name imports.
            var importedNames = new List<string> { "" };
            importedNames.AddRange(Modules);
            // A name that appears more than once keeps the offset of its last copy in nameOffsets,
            // and the empty first name gets offset 0.
            importedNames.AddRange(Segments.SelectMany(s => s.Relocs).Where(r => r.Name != null).Select(r => r.Name));
            var nameOffsets = new Dictionary<string, int>();
            int modtab = (int)ms.Position;
            // One word per module is reserved and filled in after the names, because its entries
            // are offsets into the names table that follows.
            ms.Position += 2 * Modules.Count;
            int imptab = (int)ms.Position;
            foreach (var name in importedNames)
            {
                nameOffsets[name] = (int)ms.Position - imptab;
                w.Write((byte)name.Length);
                w.Write(Encoding.ASCII.GetBytes(name));
            }
            int imptabEnd = (int)ms.Position;
            // Returns to fill the reserved words, then jumps back past the names.
            ms.Position = modtab;
            foreach (var module in Modules)
            {
                w.Write((ushort)nameOffsets[module]);
            }
            ms.Position = imptabEnd;

            int enttab = (int)ms.Position;
            w.Write(EntryTable);
            int nrestab = (int)ms.Position;
            WriteNames(w, NonResidentNames);
            int nrestabEnd = (int)ms.Position;

            for (int i = 0; i < Segments.Count; i++)
            {
                var segment = Segments[i];
                int unit = 1 << AlignShift;
                // Pads to the alignment unit. With AlignShift 4, a stream length of 0x1A5 becomes
                // 0x1B0, giving sector 0x1B.
                ms.Position = (ms.Length + unit - 1) / unit * unit;
                int sector = (int)(ms.Position >> AlignShift);
                w.Write(segment.Data);
                // Relocations are written only for segments with bit 0x100 set, so Relocs on any
                // other segment are left out.
                if ((segment.Flags & 0x100) != 0)
                {
                    w.Write((ushort)segment.Relocs.Count);
                    foreach (var reloc in segment.Relocs)
                    {
                        w.Write((byte)3);
                        w.Write(reloc.Type);
                        w.Write(reloc.Offset);
                        w.Write(reloc.A);
                        // Name imports store the name's offset in the imported-names table in
                        // place of B.
                        w.Write((ushort)(reloc.Name != null ? nameOffsets[reloc.Name] : reloc.B));
                    }
                }
                long end = ms.Position;
                // Patches this segment's 8-byte entry with the sector, the data length, the flags
                // and the data length again, then returns to the end.
                ms.Position = segtab + 8 * i;
                w.Write((ushort)sector);
                w.Write((ushort)segment.Data.Length);
                w.Write(segment.Flags);
                w.Write((ushort)segment.Data.Length);
                ms.Position = end;
            }

            // Flattening the grouped resources gives the same order as resourceOffsets, so index i
            // matches entry i.
            var data = resources.SelectMany(type => type).ToList();
            for (int i = 0; i < data.Count; i++)
            {
                // Resource data is aligned to 16 bytes so that start >> 4 is exact.
                ms.Position = (ms.Length + 15) & ~15;
                long start = ms.Position;
                w.Write(data[i].Value);
                // Sixteen zero bytes after each resource keep the rounded-up length inside the
                // file; a 40-byte resource claims 48 bytes.
                w.Write(new byte[16]);
                ms.Position = resourceOffsets[i];
                w.Write((ushort)(start >> 4));
                ms.Position = ms.Length;
            }

            // Written last because it holds the offsets of every table computed above.
            ms.Position = ne;
            w.Write((ushort)0x454E);
            w.Write((byte)5);
            w.Write((byte)10);
            w.Write((ushort)(enttab - ne));
            w.Write((ushort)(nrestab - enttab));
            w.Write(0);
            w.Write((ushort)0x0302);
            w.Write((ushort)(Segments.Count > 1 ? 2 : 0));
            w.Write((ushort)0x400);
            w.Write((ushort)0x2000);
            w.Write(0x00010000);
            w.Write(0x00020000);
            w.Write((ushort)Segments.Count);
            w.Write((ushort)Modules.Count);
            w.Write((ushort)(nrestabEnd - nrestab));
            w.Write((ushort)(segtab - ne));
            w.Write((ushort)(rsrctab - ne));
            w.Write((ushort)(restab - ne));
            w.Write((ushort)(modtab - ne));
            w.Write((ushort)(imptab - ne));
            // Written as an absolute file offset, unlike the other table positions, which are
            // relative to ne.
            w.Write(nrestab);
            w.Write((ushort)0);
            w.Write(AlignShift);
            w.Write((ushort)Resources.Count);
            w.Write((byte)2);
            w.Write((byte)0);
            w.Write(new byte[6]);
            w.Write((ushort)0x030A);

            return ms.ToArray();
        }

        /// <summary>
        /// Writes a uint as 4 bytes, a byte as 1, a string NUL-terminated and any other number as a
        /// word.
        /// </summary>
        public static byte[] Bytes(params object[] Values)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            foreach (var value in Values)
            {
                // Strings gain a NUL terminator: Bytes("AB", (byte)1) gives the bytes of A and B,
                // then 0, then 1.
                if (value is string)
                {
                    w.Write(Encoding.ASCII.GetBytes((string)value));
                    w.Write((byte)0);
                }
                else if (value is uint)
                    w.Write((uint)value);
                else if (value is byte)
                    w.Write((byte)value);
                else
                    w.Write((ushort)(int)value);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Writes each name as a length byte, its ASCII text and its ordinal word, then a zero
        /// length byte that ends the table.
        /// </summary>
        static void WriteNames(BinaryWriter w, List<KeyValuePair<string, ushort>> Names)
        {
            foreach (var name in Names)
            {
                w.Write((byte)name.Key.Length);
                w.Write(Encoding.ASCII.GetBytes(name.Key));
                w.Write(name.Value);
            }
            w.Write((byte)0);
        }
    }
}
