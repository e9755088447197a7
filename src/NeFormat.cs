using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Win16NewExecutableFormatViewer
{
    /// <summary>
    /// Parsed view of one NE executable. Load fills the header objects, tables and lists below from
    /// a single byte array, and the other methods read the result.
    /// </summary>
    class NeFormat
    {
        public SMzHeader MzHeader = null;
        public SNeHeader NeHeader = null;

        public CEntryTable EntryTable = null;
        public CSegmentTable SegmentTable = null;
        public CResourceTable ResourceTable = null;
        public CResidentNameTable ResidentNameTable = null;
        public CImportedNameOffsetTable ImportedNameOffsetTable = null;
        public CNonResidentNameTable NonResidentNameTable = null;

        public List<CSegment> Segments = new List<CSegment>();
        public List<CResource> Resources = new List<CResource>();

        public CMemoryLayout MemoryLayout = new CMemoryLayout();

        public List<string> Errors = new List<string>();


        /// <summary>
        /// Parses Data from the start. Problems found before the NE header is read go into Errors
        /// and stop the parse early. With ExportsOnly set, the resource table, segments, resources
        /// and memory layout are not loaded.
        /// </summary>
        public void Load(byte[] Data, bool ExportsOnly = false)
        {
            // Errors holds messages from this call only.
            Errors.Clear();
            // What ExportsOnly skips must not be left over from an earlier Load.
            ResourceTable = null;
            Segments = new List<CSegment>();
            Resources = new List<CResource>();
            MemoryLayout = new CMemoryLayout();

            var reader = new BinaryReader(new MemoryStream(Data));

            MzHeader = new SMzHeader(reader);

            // 0x5A4D is "MZ" read as a little-endian word. Any other value means the file is not
            // treated as an executable.
            if (MzHeader.signature != 0x5a4d)
            {
                Errors.Add("Not an NE File - no MZ Header");
                return;
            }

            // look either where NeHeader is supposed to be 
            // (from MZ header reloc_table_offset)...
            if (MzHeader.reloc_table_offset >= 0x40)
            {
                // Offset 0x3C of the MZ header holds the position of the new-format header. Only
                // the low word of that field is read here, so the position must lie within the
                // first 64K of the file.
                reader.BaseStream.Seek(0x3C, SeekOrigin.Begin);

                ushort newheaderstart = reader.ReadUInt16();

                // The pointer is used only if it lies past the pointer field itself and inside the
                // file. Otherwise the stream stays just after the field, at 0x3E, and the scan
                // below starts from there.
                if (newheaderstart > 0x3C && newheaderstart < Data.Length)
                {
                    reader.BaseStream.Seek(newheaderstart, SeekOrigin.Begin);
                }
            }

            // otherwise scan forward until we find it...
            ushort signature = 0;

            // Reads two bytes per pass and then steps back one, so the search moves forward one
            // byte at a time and also finds a signature at an odd offset. The Length - 1 bound
            // keeps two bytes available for each read.
            while (reader.BaseStream.Position < Data.Length - 1
                && (signature = reader.ReadUInt16()) != SNeHeader.ExpectedSignature)
            {
                reader.BaseStream.Seek(-1, SeekOrigin.Current);
            }


            // Reached when the scan hits the end of the data without finding the signature.
            if (signature != SNeHeader.ExpectedSignature)
            {
                Errors.Add("Not an NE File - no NE Header");
                return;
            }
            // Steps back over the matched signature so SNeHeader reads it again and records its
            // own base address at the signature's first byte.
            reader.BaseStream.Seek(-1 * sizeof(ushort), SeekOrigin.Current);


            // Keeps the printable bytes between the end of the fixed MZ fields (byte 32) and the
            // NE header. This is usually the DOS stub's message text.
            MzHeader.LoadContentString(Data, 32, reader.BaseStream.Position);


            // Most table offsets in the NE header count from this address, not from the file
            // start.
            int neheaderaddress = (int)reader.BaseStream.Position;

            NeHeader = new SNeHeader(reader);

            if (NeHeader.Signature != SNeHeader.ExpectedSignature)
            {
                Errors.Add("Not an NE File - no NE Header");
                return;
            }

            EntryTable = new CEntryTable();
            // Entry, segment, resource, resident-name, module-reference and imported-name offsets
            // are all relative to the NE header.
            EntryTable.Load(neheaderaddress + NeHeader.EntryTableOffset, NeHeader.EntryTableLength, Data);

            SegmentTable = new CSegmentTable();
            SegmentTable.Load(neheaderaddress + NeHeader.SegmentTableOffset, NeHeader.SegmentTableCount, NeHeader.FileAlnSzShftCnt, Data);

            if (!ExportsOnly)
            {
                ResourceTable = new CResourceTable();
                ResourceTable.Load(neheaderaddress + NeHeader.ResourceTableOffset, Data);
            }

            ResidentNameTable = new CResidentNameTable();
            ResidentNameTable.Load(neheaderaddress + NeHeader.ResidentNameTable, Data);

            ImportedNameOffsetTable = new CImportedNameOffsetTable();
            // Fills the list with one module name per module reference, in table order.
            // CSegment.LoadList below appends further names to the same list, so this call must
            // come first for the 1-based module indices to land on module names.
            ImportedNameOffsetTable.Load(NeHeader.ModRefs, neheaderaddress + NeHeader.ImportedNamesTable, neheaderaddress + NeHeader.ModuleReferenceTable, Data);

            NonResidentNameTable = new CNonResidentNameTable();
            // The non-resident name table offset counts from the start of the file, so
            // neheaderaddress is not added here.
            NonResidentNameTable.Load(NeHeader.NonResidentNameTable, Data);

            if (!ExportsOnly)
            {
                // The imported-names table address is passed so that name-based relocations can
                // read their function names.
                Segments = CSegment.LoadList(SegmentTable, ImportedNameOffsetTable, neheaderaddress + NeHeader.ImportedNamesTable, Data);
                Resources = CResource.LoadList(ResourceTable, Data);

                MemoryLayout = new CMemoryLayout();
                // Built only from segments already loaded, so it must follow LoadList.
                MemoryLayout.Load(SegmentTable, Segments);
            }
        }

        /// <summary>
        /// Resident names come first, then non-resident ones. Duplicates are kept. Needs a Load
        /// that got past the NE header check, because both name tables are assigned only there.
        /// </summary>
        public List<Export> GetExports()
        {
            List<Export> result = new List<Export>();

            foreach (var export in ResidentNameTable.Names)
            {
                result.Add(new Export() { Name = export.Name, Ordinal = export.Ordinal });
            }

            foreach (var export in NonResidentNameTable.Names)
            {
                result.Add(new Export() { Name = export.Name, Ordinal = export.Ordinal });
            }

            return result;
        }

        /// <summary>
        /// Collects only the imported relocations from every segment, so the result is empty after
        /// an ExportsOnly load. DllName and Name stay empty until ResolveNames fills them.
        /// </summary>
        public List<Import> GetImports()
        {
            List<Import> result = new List<Import>();

            foreach (var seg in Segments)
            {
                foreach (var reloc in seg.Relocs)
                {
                    if (reloc.Type == CSegment.Reloc.RelocType.ImportedOrdinal
                        || reloc.Type == CSegment.Reloc.RelocType.ImportedName)
                    {
                        result.Add(new Import() { Module = reloc.DllName, Name = reloc.Name, Ordinal = reloc.FunctionOrdinal });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Overwrites DllName, Name and, for name imports, FunctionOrdinal on the existing Reloc
        /// objects, so GetImports shows resolved values only after this call. A null answer from
        /// the resolver leaves the relocation unchanged.
        /// </summary>
        public void ResolveNames(INameResolver Resolver)
        {
            foreach (var seg in Segments)
            {
                foreach (var reloc in seg.Relocs)
                {
                    if (reloc.Type == CSegment.Reloc.RelocType.ImportedOrdinal)
                    {
                        string modulename = GetModuleName(reloc.ModuleTableIndex);


                        ResolvedName name = Resolver.Resolve(modulename, reloc.FunctionOrdinal);

                        if (name != null)
                        {
                            reloc.DllName = name.ModuleName;
                            reloc.Name = name.FunctionName;
                        }
                    }
                    else if (reloc.Type == CSegment.Reloc.RelocType.ImportedName)
                    {
                        string modulename = GetModuleName(reloc.ModuleTableIndex);

                        ResolvedName name = Resolver.Resolve(modulename, reloc.Name);

                        if (name != null)
                        {
                            reloc.DllName = name.ModuleName;
                            reloc.Name = name.FunctionName;
                            reloc.FunctionOrdinal = name.Ordinal; // may be 0, Resolve only resolves if ordinal was 0 previously.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ModuleTableIndex is 1-based, so index 1 reads Names[0]. An index of 0 or one past the
        /// list yields "".
        /// </summary>
        private string GetModuleName(int ModuleTableIndex)
        {
            try
            {
                return ImportedNameOffsetTable.Names[ModuleTableIndex - 1];
            }
            catch { }
            return "";
         }


        /// <summary>
        /// The fixed 28-byte DOS header. Fields are read in file order, so their order in Load must
        /// not change.
        /// </summary>
        public class SMzHeader
        {
            public ushort signature;
            public ushort bytes_in_last_block;
            public ushort blocks_in_file;
            public ushort num_relocs;
            public ushort header_paragraphs;
            public ushort min_extra_paragraphs;
            public ushort max_extra_paragraphs;
            public ushort ss;
            public ushort sp;
            public ushort checksum;
            public ushort ip;
            public ushort cs;
            public ushort reloc_table_offset;
            public ushort overlay_number;

            public string ContentsString;

            public SMzHeader() { }

            public SMzHeader(System.IO.BinaryReader reader)
            {
                Load(reader);
            }

            public void Load(System.IO.BinaryReader reader)
            {
                signature = reader.ReadUInt16();
                bytes_in_last_block = reader.ReadUInt16();
                blocks_in_file = reader.ReadUInt16();
                num_relocs = reader.ReadUInt16();
                header_paragraphs = reader.ReadUInt16();
                min_extra_paragraphs = reader.ReadUInt16();
                max_extra_paragraphs = reader.ReadUInt16();
                ss = reader.ReadUInt16();
                sp = reader.ReadUInt16();
                checksum = reader.ReadUInt16();
                ip = reader.ReadUInt16();
                cs = reader.ReadUInt16();
                reloc_table_offset = reader.ReadUInt16();
                overlay_number = reader.ReadUInt16();
            }

            public override string ToString()
            {
                if (signature != 0x5a4d) 
                { 
                    return "Not a valid MZ header - invalid signature";
                }

                return ContentsString ?? "";
            }

            /// <summary>
            /// Keeps only printable ASCII, bytes from 0x20 to 0x7E, reading from Start up to but not
            /// including End. For example, the bytes 0x0D 0x41 0x7A give "Az".
            /// </summary>
            public void LoadContentString(byte[] Data, int Start, long End)
            {
                StringBuilder sb = new StringBuilder();

                for (int index = Start; index < End; index ++)
                {
                    byte b = Data[index];

                    if (b >= 0x20 && b < 0x7F)
                    {
                        sb.Append( ((char)b).ToString() );
                    }
                }

                ContentsString = sb.ToString();
            }
        }

        public class SNeHeader
        {
            /// <summary>
            /// The bytes 'N' 'E' read as a little-endian word.
            /// </summary>
            public const ushort ExpectedSignature = 0x454E;
            //https://docs.microsoft.com/en-us/previous-versions/os2/zwyw9xw0(v=msdn.10)
            //typedef struct  /* n2 */
            //{
            //union
            //{
            //word ne_flags;          /* file status flags               */
            //struct
            //{
            //byte ProgFlags;     /* program flags                   */
            //byte ApplFlags;     /* application flags               */
            //} n1;
            //} n0;
            //word ne_autodata;       /* automatic data segment number   */
            //word ne_heap;           /* initial heap allocation         */
            //word ne_stack;          /* initial stack allocation        */
            //long ne_csip;           /* initial CS:IP setting           */
            //long ne_sssp;           /* initial SS:SP setting           */
            //word ne_cseg;           /* count of file segments          */
            //word ne_cmod;           /* entries in Module Ref Tab       */
            //word ne_cbnrestab;      /* size of nonresident name table  */
            //word ne_segtab;         /* offset of segment table         */
            //word ne_rsrctab;        /* offset of resource table        */
            //word ne_restab;         /* offset of resident name table   */
            //word ne_modtab;         /* offset of module reference table*/
            //word ne_imptab;         /* offset of imported names table  */
            //word ne_pnrestab;       /* offset of nonresident names info*/
            //word ne_cmovent;        /* count of moveable entry points  */
            //word ne_align;          /* segment alignment shift count   */
            //word ne_cres;           /* count of resource segments      */
            //byte ne_exetyp;         /* target operating system         */
            //byte ne_flagsothers;    /* other .EXE flags                */
            //word ne_gangstart;      /* offset to return thunks         */
            //word ne_swaparea;       /* offset to segment ref. bytes    */
            //word ne_expver;         /* minimum code swap area size     */
            //} NEW_EXE;

            public ushort Signature;
            public byte MajorLinkerVersion;
            public byte MinorLinkerVersion;
            /// <summary>
            /// Like the other table offsets, this counts from the NE header, not from the file
            /// start.
            /// </summary>
            public ushort EntryTableOffset; //footnote about Entry Table - actually, is "Entry Table (relative)"
            public ushort EntryTableLength;
            public uint FileLoadCRC;

            [Flags] public enum os2flags
            {
                EnableLongFilenameSupport = 1,
                Enable2xProtectedMode = 2,
                Enable2xProportionalFonts = 4,
                EnableGangloadAreaPresent = 8
            }

            public enum targetos
            {
                unknown = 0, //
                os2 = 1, // flags must be set to 0 - no idea why we're talking about flags...
                win = 2, // flags must be set to 0
                dos4 = 3, 
                win386 = 4, // flags must be set to 0
                BOSS = 5, // Borland Operating System Services
            }
            public byte ProgFlags;
            public byte ApplFlags;
            public ushort AutoDataSegIndex;
            public ushort InitHeapSize;
            public ushort InitStackSize;
            public ushort EntryPoint_IP;
            public ushort EntryPoint_CS;
            public ushort InitStack_SP;
            public ushort InitStack_SS;

            public ushort SegmentTableCount;
            public ushort ModRefs;
            public ushort NonResidentNamesTableSize;
            public ushort SegmentTableOffset;
            public ushort ResourceTableOffset;
            public ushort ResidentNameTable;
            public ushort ModuleReferenceTable;
            public ushort ImportedNamesTable;
            /// <summary>
            /// A file-relative offset, unlike the header-relative word offsets above it.
            /// </summary>
            public uint NonResidentNameTable;

            public ushort MovEntryCount;
            public ushort FileAlnSzShftCnt;
            public ushort NumResTabEntries;

            public byte TargetOS;
            public byte OS2EXEFlags;

            /// <summary>
            /// Casts the raw byte. Values with no enum member display as plain numbers.
            /// </summary>
            public targetos TargetOS_Interp
            {
                get { return (targetos)TargetOS; }
            }

            public ushort RetThunkOffset;
            public ushort SegRefThunksOff;
            public ushort MinCodeSwap;
            public ushort ExpectedWinVer;

            /// <summary>
            /// Stays -1 until Load runs.
            /// </summary>
            public int NeHeaderBaseAddress = -1;

            public SNeHeader() { }

            public SNeHeader(System.IO.BinaryReader reader)
            {
                Load(reader);
            }

            /// <summary>
            /// Reads the header fields in on-disk order. Inserting or reordering a read shifts
            /// every field that follows it.
            /// </summary>
            public void Load(System.IO.BinaryReader reader)
            {
                // Recorded before any read, so it is the position of the signature.
                NeHeaderBaseAddress = (int)reader.BaseStream.Position;

                Signature = reader.ReadUInt16();
                MajorLinkerVersion = reader.ReadByte();
                MinorLinkerVersion = reader.ReadByte();
                EntryTableOffset = reader.ReadUInt16();
                EntryTableLength = reader.ReadUInt16();
                FileLoadCRC = reader.ReadUInt32();
                ProgFlags = reader.ReadByte();
                ApplFlags = reader.ReadByte();
                AutoDataSegIndex = reader.ReadUInt16();
                InitHeapSize = reader.ReadUInt16();
                InitStackSize = reader.ReadUInt16();
                EntryPoint_IP = reader.ReadUInt16();
                EntryPoint_CS = reader.ReadUInt16();
                // SS:SP is stored like CS:IP, offset word first.
                InitStack_SP = reader.ReadUInt16();
                InitStack_SS = reader.ReadUInt16();

                SegmentTableCount = reader.ReadUInt16();
                ModRefs = reader.ReadUInt16();
                NonResidentNamesTableSize = reader.ReadUInt16();
                SegmentTableOffset = reader.ReadUInt16();
                ResourceTableOffset = reader.ReadUInt16();
                ResidentNameTable = reader.ReadUInt16();
                ModuleReferenceTable = reader.ReadUInt16();
                ImportedNamesTable = reader.ReadUInt16();
                NonResidentNameTable = reader.ReadUInt32();

                MovEntryCount = reader.ReadUInt16();
                FileAlnSzShftCnt = reader.ReadUInt16();
                NumResTabEntries = reader.ReadUInt16();

                TargetOS = reader.ReadByte();
                OS2EXEFlags = reader.ReadByte();

                RetThunkOffset = reader.ReadUInt16();
                SegRefThunksOff = reader.ReadUInt16();
                MinCodeSwap = reader.ReadUInt16();
                ExpectedWinVer = reader.ReadUInt16();
            }

            public override string ToString()
            {
                if (Signature != ExpectedSignature)
                {
                    return "Not a valid NE header - invalid signature";
                }

                StringBuilder result = new StringBuilder();

                result.AppendFormat("Signature = {0:X}h\r\n", Signature);
                result.AppendFormat("LinkerVersion = {0}.{1}\r\n", MajorLinkerVersion, MinorLinkerVersion);
                result.AppendFormat("EntryTableOffset = {0:X}h\r\n", EntryTableOffset);
                result.AppendFormat("EntryTableLength = {0:X}h\r\n", EntryTableLength);
                result.AppendFormat("FileLoadCRC = {0:X}h\r\n", FileLoadCRC);

                result.AppendFormat("ProgFlags = {0:X}h\r\n", ProgFlags);
                result.AppendFormat("ApplFlags = {0:X}h\r\n", ApplFlags);
                result.AppendFormat("AutoDataSegIndex = {0:X}h\r\n", AutoDataSegIndex);
                result.AppendFormat("InitHeapSize = {0:X}h\r\n", InitHeapSize);
                result.AppendFormat("InitStackSize = {0:X}h\r\n", InitStackSize);

                result.AppendFormat("EntryPoint = {0:X}:{1:X}h\r\n", EntryPoint_CS, EntryPoint_IP);
                result.AppendFormat("InitStack = {0:X}:{1:X}h\r\n", InitStack_SS, InitStack_SP);
                result.AppendFormat("Segment Count = {0:X}h\r\n", SegmentTableCount);
                result.AppendFormat("Module Reference Count = {0:X}h\r\n", ModRefs);
                result.AppendFormat("Size of NonResident Names Table = {0:X}h\r\n", NonResidentNamesTableSize);
                result.AppendFormat("Segment Table Offset = {0:X}h\r\n", SegmentTableOffset);
                result.AppendFormat("Resource Table Offset = {0:X}h\r\n", ResourceTableOffset);
                result.AppendFormat("Resident Names Table offset = {0:X}h\r\n", ResidentNameTable);
                result.AppendFormat("Module Reference Table offset = {0:X}h\r\n", ModuleReferenceTable);
                result.AppendFormat("Import Name Table offset = {0:X}h\r\n", ImportedNamesTable);
                result.AppendFormat("NonResident Names Table Offset (filestart) = {0:X}h\r\n", NonResidentNameTable);

                result.AppendFormat("Count of moveable entry point listed in entry table = {0:X}h\r\n", MovEntryCount);
                result.AppendFormat("File alignment size shift count = {0:X}h\r\n", FileAlnSzShftCnt);
                result.AppendFormat("Resource Table Entries Count = {0:X}h\r\n", NumResTabEntries);

                result.AppendFormat("TargetOS = {0:X}h\r\n", TargetOS);
                result.AppendFormat("TargetOS = {0}\r\n", TargetOS_Interp);
                result.AppendFormat("OS2EXEFlags = {0:X}h\r\n", OS2EXEFlags);

                result.AppendFormat("RetThunkOffset = {0:X}h\r\n", RetThunkOffset);
                result.AppendFormat("SegRefThunksOff = {0:X}h\r\n", SegRefThunksOff);
                result.AppendFormat("MinCodeSwap = {0:X}h\r\n", MinCodeSwap);
                result.AppendFormat("ExpectedWinVer = {0:X}h\r\n", ExpectedWinVer);

                result.AppendFormat("\r\nNE Header Base Address = {0:X}h\r\n", NeHeaderBaseAddress);

                return result.ToString();
            }
        }

        /// <summary>
        /// Entries are grouped in bundles. Each bundle starts with a count byte and a
        /// segment-indicator byte, and entry indices run on across bundles starting at 1.
        /// </summary>
        public class CEntryTable
        {
            public List<EntryTableItem> EntryTable = new List<EntryTableItem>();

            public void Load(int Address, ushort Length, byte[] Data)
            {
                var reader = new BinaryReader(new MemoryStream(Data));

                reader.BaseStream.Seek(Address, SeekOrigin.Begin);
                EntryTable = new List<EntryTableItem>();

                int tableentries = reader.ReadByte();
                byte tablenum = reader.ReadByte();
                int entryindex = 1; //entry table index is 1-based

                // Parsing stops at the first bundle whose count byte is zero.
                while (tableentries > 0)
                {
                    // An indicator byte of zero stands for that many unused ordinals, with no
                    // entry bytes.
                    if (tablenum == 0)
                    {
                        entryindex += tableentries;
                    }
                    // Moveable entries are 6 bytes each: a flag byte, two bytes kept as Int3F, a
                    // segment number byte and an offset word.
                    else if (tablenum == 0xff) // moveable
                    {
                        for (int t = 1; t <= tableentries; t++, entryindex++)
                        {
                            EntryTableItem e = new EntryTableItem();
                            e.Index = entryindex;

                            e.Flags = reader.ReadByte();
                            e.Int3F = reader.ReadBytes(2);

                            e.SegmentNumber = reader.ReadByte();
                            e.SegmentOffset = reader.ReadUInt16();

                            EntryTable.Add(e);
                        }
                    }
                    else // fixed, or constants (0xFE) in the same three-byte form
                    {
                        for (int t = 1; t <= tableentries; t++, entryindex++)
                        {
                            EntryTableItem e = new EntryTableItem();
                            e.Index = entryindex;

                            e.Flags = reader.ReadByte();
                            // Fixed entries have no Int3F bytes. An empty pair keeps the field
                            // non-null for display.
                            e.Int3F = new byte[2];
                            e.SegmentNumber = tablenum;
                            e.SegmentOffset = reader.ReadUInt16();

                            EntryTable.Add(e);
                        }
                    }

                    tableentries = reader.ReadByte();
                    tablenum = reader.ReadByte();
                }
            }

            public override string ToString()
            {
                StringBuilder result = new StringBuilder();

                foreach (var e in EntryTable)
                {
                    result.AppendFormat("{0:d2}) {1:X}:{2:X}h  {3}{4} {5}\r\n",
                        e.Index,
                        e.SegmentNumber,
                        e.SegmentOffset,
                        e.IsExported ? "E" : "",
                        e.IsGlobalDataSegment ? "G" : "",
                        e.RingTransitionStackWords > 0 ? e.RingTransitionStackWords.ToString() : ""
                        );
                }

                return result.ToString();
            }

            public class EntryTableItem
            {
                [Flags] public enum EntryFlags
                {
                    Exported = 0x1,
                    GlobalSharedDataSegment = 0x2,
                }

                public int Index;
                public byte Flags;
                public byte[] Int3F;
                public int SegmentNumber;
                public int SegmentOffset;


                public bool IsExported { get { return (Flags & (int)EntryFlags.Exported) > 0; } }
                public bool IsGlobalDataSegment { get { return (Flags & (int)EntryFlags.GlobalSharedDataSegment) > 0; } }
                /// <summary>
                /// The bits above bit 2 give the word count. For example, Flags 0x0B gives 1.
                /// </summary>
                public int RingTransitionStackWords { get { return Flags >> 3; } }
            }

        }

        /// <summary>
        /// One 8-byte record per segment: file offset, length, flags and minimum allocation size,
        /// each a word.
        /// </summary>
        public class CSegmentTable
        {
            public List<SegmentItem> SegmentTable = new List<SegmentItem>();

            [Flags] public enum SegmentFlags
            {
                DataSegment = 1,
                LoaderAllocatedMemory = 2,
                SegmentIsLoaded = 4,
                Movable = 0x10,
                Sharable = 0x20,
                Preload = 0x40,
                XOnly = 0x80,
                ContainsRelocData = 0x100,
                DiscardableSegment = 0x1000,
            }

            public class SegmentItem
            {
                public int FileOffset;
                public int Length; //confusingly, if actual length is 64K, then...
                public int Flags;
                public int MinSize;

                /// <summary>
                /// Bit 0 chooses between code and data, so exactly one of these two is true.
                /// </summary>
                public bool CodeSegment { get { return (Flags & (int)SegmentFlags.DataSegment) == 0; } }
                public bool DataSegment { get { return (Flags & (int)SegmentFlags.DataSegment) > 0; } }
                public bool LoaderAllocated { get { return (Flags & (int)SegmentFlags.LoaderAllocatedMemory) > 0; } }
                public bool SegmentIsLoaded { get { return (Flags & (int)SegmentFlags.SegmentIsLoaded) > 0; } }

                public bool Movable { get { return (Flags & (int)SegmentFlags.Movable) > 0; } }
                public bool Fixed { get { return (Flags & (int)SegmentFlags.Movable) == 0; } }

                public bool Sharable { get { return (Flags & (int)SegmentFlags.Sharable) > 0; } }
                public bool Nonsharable { get { return (Flags & (int)SegmentFlags.Sharable) == 0; } }

                public bool Preload { get { return (Flags & (int)SegmentFlags.Preload) > 0; } }
                public bool LoadOnCall { get { return (Flags & (int)SegmentFlags.Preload) == 0; } }

                /// <summary>
                /// Bit 0x80 means execute-only for code and read-only for data, so at most one of
                /// these is true.
                /// </summary>
                public bool ExecuteOnly { get { return (Flags & (int)SegmentFlags.XOnly) > 0 && CodeSegment; } }
                public bool ReadOnly { get { return (Flags & (int)SegmentFlags.XOnly) > 0 && DataSegment; } }

                public bool ContainsRelocData { get { return (Flags & (int)SegmentFlags.ContainsRelocData) > 0; } }
                public bool Discardable { get { return (Flags & (int)SegmentFlags.DiscardableSegment) > 0; } }
            }

            /// <summary>
            /// Reads Count records starting at Address. Address must already include the NE header
            /// base. AlignShift is the header's alignment shift count.
            /// </summary>
            public void Load(int Address, int Count, int AlignShift, byte[] Data)
            {
                var reader = new BinaryReader(new MemoryStream(Data));

                reader.BaseStream.Seek(Address, SeekOrigin.Begin);
                SegmentTable = new List<SegmentItem>();

                for (int i = 0; i < Count; i ++)
                {
                    SegmentItem item = new SegmentItem();

                    item.FileOffset = reader.ReadUInt16();
                    item.Length = reader.ReadUInt16();
                    item.Flags = reader.ReadUInt16();
                    item.MinSize = reader.ReadUInt16();

                    // A stored length of 0 for a segment that has file data stands for a full 64K.
                    // A segment with offset 0 has no file data and keeps length 0.
                    if (item.Length == 0 && item.FileOffset > 0)
                    {
                        item.Length = 64 * 1024;
                    }
                       
                    // The stored offset is in units of 2^AlignShift bytes. For example, 0x0123
                    // becomes file offset 0x1230 with a shift count of 4.
                    item.FileOffset = item.FileOffset << AlignShift;

                    SegmentTable.Add(item);
                }
            }

            public override string ToString()
            {
                StringBuilder result = new StringBuilder();

                foreach (var s in SegmentTable)
                {
                    string flags = "";

                    if (s.CodeSegment) { flags += "Code "; }
                    if (s.DataSegment) { flags += "Data "; }

                    if (s.Movable) { flags += "Movable "; }
                    if (s.Fixed) { flags += "Fixed "; }

                    if (s.Sharable) { flags += "Share "; }
                    if (s.Nonsharable) { flags += "NoShare "; }

                    if (s.ExecuteOnly) { flags += "XO "; }
                    if (s.ReadOnly) { flags += "RO "; }

                    if (s.LoaderAllocated) { flags += "LoaderAlloc "; }
                    if (s.SegmentIsLoaded) { flags += "IsLoaded "; }

                    if (s.Preload) { flags += "Preload "; }
                    if (s.LoadOnCall) { flags += "LoadOnCall "; }

                    if (s.ContainsRelocData) { flags += "RELOC "; }
                    if (s.Discardable) { flags += "DISCARD "; }

                    result.AppendFormat("{0:X}h {1:X}h: [{2:X}h] - msize:{3:X}h  {4}\r\n", s.FileOffset, s.Length, s.Flags, s.MinSize, flags);
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Layout: an alignment shift word, then type records ended by a zero type id, then
        /// length-prefixed names ended by a zero length byte.
        /// </summary>
        public class CResourceTable
        {
            public List<CTypeInfo> TypeInfo = new List<CTypeInfo>();
            public List<string> ResourceNames = new List<string>();

            public int AlignShift = 0;

            public void Load(int Address, byte[] Data)
            {
                var reader = new BinaryReader(new MemoryStream(Data));

                reader.BaseStream.Seek(Address, SeekOrigin.Begin);

                TypeInfo = new List<CTypeInfo>();
                ResourceNames = new List<string>();

                AlignShift = reader.ReadUInt16();

                // Each type record is a type id word, a count word and 4 reserved bytes, followed
                // by count name records of 12 bytes each.
                for (ushort typeId = reader.ReadUInt16(); typeId > 0; typeId = reader.ReadUInt16())
                {
                    CTypeInfo rsrc = new CTypeInfo();
                    rsrc.TypeID = typeId;
                    rsrc.Count = reader.ReadUInt16();
                    reader.ReadUInt32(); //reserved

                    for (int i = 0; i < rsrc.Count; i ++)
                    {
                        CNameInfo rsrcInfo = new CNameInfo();
                        rsrcInfo.Offset = reader.ReadUInt16();
                        rsrcInfo.Length = reader.ReadUInt16();
                        rsrcInfo.Flags = reader.ReadUInt16();
                        rsrcInfo.ID = reader.ReadUInt16();
                        rsrcInfo.Handle = reader.ReadUInt16();
                        rsrcInfo.Usage = reader.ReadUInt16();

                        rsrc.NameInfo.Add(rsrcInfo);
                    }

                    TypeInfo.Add(rsrc);
                }

                // Names are read as ASCII bytes and kept in file order. Nothing in the parsed
                // records links back to this list.
                for (int namelen = reader.ReadByte(); namelen > 0; namelen = reader.ReadByte())
                {
                    ResourceNames.Add(Encoding.ASCII.GetString(reader.ReadBytes(namelen)));
                }
            }

            public override string ToString()
            {
                StringBuilder result = new StringBuilder();

                foreach (var i in TypeInfo)
                {
                    result.AppendFormat("{0:X}h {1} \r\n", i.TypeID, i.TypeIDName);
                    foreach (var nameinfo in i.NameInfo)
                    {
                        result.AppendFormat("{0:X}h {1:X}h {2:X}h {3:X}h {4:X}h {5:X}h\r\n", nameinfo.Offset, nameinfo.Length, nameinfo.Flags, nameinfo.ID, nameinfo.Handle, nameinfo.Usage);
                    }
                    result.AppendFormat("\r\n");
                }

                result.Append("\r\n\r\n");
                foreach (var resname in ResourceNames)
                {
                    result.AppendLine(resname);
                }

                return result.ToString();
            }

            /// <summary>
            /// Turns the stored shift count into the byte size of one resource unit. For example,
            /// shift 9 gives 512, so a resource at offset 0x20 starts at file byte 0x4000. Counts
            /// outside 4 to 9 fall back to 16.
            /// </summary>
            internal int GetAlignmentSize()
            {
                switch (AlignShift)
                {
                    case 4: return 16;
                    case 5: return 32;
                    case 6: return 64;
                    case 7: return 128;
                    case 8: return 256;
                    case 9: return 512;
                }

                return 16;
            }

            public class CTypeInfo
            {
                public uint TypeID;
                public uint Count;
                public string TypeIDName
                {
                    get
                    {
                        // With the high bit set, the low bits are a numeric type. Without it, the
                        // value is an offset to a name.
                        if (TypeID >= 0x8000)
                        {
                            switch (TypeID)
                            {
                                case 0x8001: return "RT_CURSOR	Cursor";
                                case 0x8002: return "RT_BITMAP	Bitmap";
                                case 0x8003: return "RT_ICON	Icon";
                                case 0x8004: return "RT_MENU	Menu";
                                case 0x8005: return "RT_DIALOG	Dialog box";
                                case 0x8006: return "RT_STRING	String table";
                                case 0x8007: return "RT_FONTDIR	Font directory";
                                case 0x8008: return "RT_FONT	Font component";
                                case 0x8009: return "RT_ACCELERATOR	Accelerator table";
                                case 0x800A: return "RT_RCDATA	Resource data";
                                case 0x800C: return "RT_GROUP_CURSOR	Cursor directory";
                                case 0x800E: return "RT_GROUP_ICON	Icon directory";
                                default: return "UNKNOWN #" + TypeID.ToString("X") + "h";
                            }
                        }

                        return "#" + TypeID.ToString("X") + "h - offset to a name below. TODO";
                    }
                }
                public List<CNameInfo> NameInfo = new List<CNameInfo>();
            }

            public class CNameInfo
            {
                public ushort Offset;
                public ushort Length;
                public ushort Flags;
                public ushort ID;
                public ushort Handle;
                public ushort Usage;
            }
        }

        /// <summary>
        /// One segment's bytes plus, when its flags have ContainsRelocData, the relocation records
        /// that follow those bytes in the file.
        /// </summary>
        public class CSegment
        {
            public byte[] Data = null;
            public List<Reloc> Relocs = new List<Reloc>();
            public CSegmentTable.SegmentItem HeaderItem = null;


            public override string ToString()
            {
                return string.Format("{0} Relocs", Relocs.Count());
            }

            /// <summary>
            /// Builds one CSegment per segment table record, in table order. NameTableOffset is the
            /// absolute address of the imported-names table.
            /// </summary>
            public static List<CSegment> LoadList(CSegmentTable SegmentTable, CImportedNameOffsetTable ImportedNameOffsetTable, int NameTableOffset, byte[] FileData)
            {
                List<CSegment> result = new List<CSegment>();

                BinaryReader reader = new BinaryReader(new MemoryStream(FileData));

                foreach (var item in SegmentTable.SegmentTable)
                {
                    CSegment seg = new CSegment();

                    // The buffer covers the larger of the file length and the minimum size. Bytes
                    // past the file data stay zero. A MinSize of 0 leaves the buffer at Length.
                    int fullsize = Math.Max(item.Length, item.MinSize);
                    seg.Data = new byte[fullsize];
                    seg.HeaderItem = item;


                    reader.BaseStream.Seek(item.FileOffset, SeekOrigin.Begin);
                    // ReadBytes returns fewer bytes near the end of the file, so the copy uses
                    // segdata.Length rather than item.Length.
                    byte[] segdata = reader.ReadBytes(item.Length);
                    System.Buffer.BlockCopy(segdata, 0, seg.Data, 0, segdata.Length);


                    // Relocation data is read only for segments flagged ContainsRelocData. It begins
                    // immediately after the segment bytes, so the stream position left by ReadBytes
                    // is relied on here.
                    if (item.ContainsRelocData)
                    {
                        // A count word, followed by that many 8-byte records.
                        var numrelocs = reader.ReadUInt16();
                        for (int i = 0; i < numrelocs; i ++)
                        {
                            var re = new Reloc();
                            re.Load(reader.ReadBytes(8), ImportedNameOffsetTable, NameTableOffset, FileData);
                            seg.Relocs.Add(re);
                        }
                    }

                    result.Add(seg);
                }

                return result;
            }

            /// <summary>
            /// One 8-byte relocation record. The meaning of the last four bytes depends on Type.
            /// </summary>
            public class Reloc
            {
                public byte[] Data = null;

                public enum RelocAddressType
                {
                    Direct = 0x00, //default. Relocates to internal address or selector:offset is expanded into a 16 + 16 bit far pointer, if user addition spedified in .def file as EXPANDING
                    Selector16 = 0x02,
                    Pointer32 = 0x03,
                    Offset16 = 0x05,
                    Pointer48 = 0x0B, // ( < windows 3.0 )
                    Offset32 = 0x0D, // ( < windows 3.0 )
                }
                public enum RelocType
                {
                    InternalReference = 0x00,
                    ImportedOrdinal = 0x01,
                    ImportedName = 0x02,
                    OsFixup = 0x03,
                }
                public RelocAddressType AddressType;
                public RelocType Type;
                public int Offset;

                //imported ordinal
                public int ModuleTableIndex = 0;
                public int FunctionOrdinal = 0;

                //imported name
                public int ImportNameTableOffset = 0;

                public string DllName = "";
                public string Name = "";

                //internal ref
                int SegmentNumber = 0;
                int SegmentOffset = 0;

                int SegmentOrdinal = 0;


                /// <summary>
                /// Decodes the record and, for name imports, reads the function name from the file.
                /// That name and its offset are appended to ImportedNameOffsetTable, so that table
                /// grows with every name import loaded.
                /// </summary>
                public void Load(byte[] Data, CImportedNameOffsetTable ImportedNameOffsetTable, int NameTableOffset, byte[] FileData)
                {
                    this.Data = Data;

                    var reader = new BinaryReader(new MemoryStream(Data));

                    AddressType = (RelocAddressType)reader.ReadByte();
                    Type = (RelocType)reader.ReadByte();
                    Offset = reader.ReadUInt16();

                    if (Type == RelocType.ImportedOrdinal)
                    {
                        ModuleTableIndex = reader.ReadUInt16();
                        FunctionOrdinal = reader.ReadUInt16();
                    }
                    else if (Type == RelocType.ImportedName)
                    {
                        ModuleTableIndex = reader.ReadUInt16();
                        ImportNameTableOffset = reader.ReadUInt16();

                        var reader2 = new BinaryReader(new MemoryStream(FileData));
                        // The name is a length byte followed by that many ASCII bytes, at the
                        // given offset from the imported-names table.
                        reader2.BaseStream.Seek(NameTableOffset + ImportNameTableOffset, SeekOrigin.Begin);
                        int namelength = reader2.ReadByte();
                        Name = Encoding.ASCII.GetString(reader2.ReadBytes(namelength));


                        ImportedNameOffsetTable.Names.Add(Name);
                        ImportedNameOffsetTable.Offsets.Add(ImportNameTableOffset);
                    }
                    else if (Type == RelocType.InternalReference)
                    {
                        SegmentNumber = reader.ReadByte();
                        reader.ReadByte(); //reserved
                        // Segment number 0xFF marks a moveable target, and the following word is
                        // an entry ordinal instead of an offset.
                        if (SegmentNumber != 0xff)
                        {
                            SegmentOffset = reader.ReadUInt16();
                        }
                        else
                        {
                            SegmentOrdinal = reader.ReadUInt16();
                        }
                    }
                }

                public override string ToString()
                {
                    StringBuilder result = new StringBuilder();

                    // Assumes the record holds the 8 bytes passed in by LoadList.
                    result.AppendFormat("Data: {0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}\r\n", Data[0], Data[1], Data[2], Data[3], Data[4], Data[5], Data[6], Data[7]);
                    result.AppendFormat("AddressType: {0}\r\n", AddressType);
                    result.AppendFormat("RelocType: {0}\r\n", Type);
                    result.AppendFormat("Offset: {0:X}\r\n", Offset);

                    if (Type == RelocType.ImportedOrdinal)
                    {
                        result.AppendFormat("ModuleTableIndex: {0}\r\n", ModuleTableIndex);
                        result.AppendFormat("FunctionOrdinal: {0}\r\n", FunctionOrdinal);
                        result.AppendFormat("DllName: {0}\r\n", DllName);
                        result.AppendFormat("Name: {0}\r\n", Name);
                    }
                    else if (Type == RelocType.ImportedName)
                    {
                        result.AppendFormat("ModuleTableIndex: {0}\r\n", ModuleTableIndex);
                        result.AppendFormat("ImportNameTableOffset: {0}\r\n", ImportNameTableOffset);
                        result.AppendFormat("DllName: {0}\r\n", DllName);
                        result.AppendFormat("Name: {0}\r\n", Name);
                    }
                    else if (Type == RelocType.InternalReference)
                    {
                        result.AppendFormat("SegmentNumber: {0}\r\n", SegmentNumber);
                        if (SegmentNumber != 0xff)
                        {
                            result.AppendFormat("SegmentOffset: {0:X}h\r\n", SegmentOffset);
                        }
                        else
                        {
                            result.AppendFormat("SegmentOrdinal: {0}\r\n", SegmentOrdinal);
                        }
                    }
                    else
                    {
                        result.AppendFormat("Note: Don't know how to handle this RelocType\r\n");
                    }


                    return result.ToString();
                }

                public static List<Reloc> LoadList()
                {
                    List<Reloc> result = new List<Reloc>();

                    return result;
                }
            }
        }

        /// <summary>
        /// A simple address plan: a fixed 8K region first, then each segment in table order, each
        /// starting on a 16-byte boundary.
        /// </summary>
        public class CMemoryLayout
        {
            public enum SegmentType
            {
                Reserved = 0x00,
                DosBox = 1,
                Code = 2,
                Data = 3,
            }

            public class MemoryRegion
            {
                public string DisplayName;
                public SegmentType Type;
                public int RegionStart;
                public int DataEnd;
                public int RegionEnd;
                public List<int> ExternalRelocAddrs = new List<int>();
            }


            public List<MemoryRegion> Regions = new List<MemoryRegion>();

            public void Load(CSegmentTable SegmentTable, List<CSegment> Segments)
            {
                int currsize = 0;
                MemoryRegion first = new MemoryRegion();

                first.Type = SegmentType.DosBox;
                first.RegionStart = 0x00;
                // The first region always takes 8192 bytes, so the first segment starts at 0x2000.
                first.DataEnd = 8192;
                first.RegionEnd = first.DataEnd;
                Regions.Add(first);

                currsize = first.RegionEnd;


                foreach (var s in Segments)
                {
                    MemoryRegion curr = new MemoryRegion();

                    curr.Type = s.HeaderItem.CodeSegment ? SegmentType.Code : SegmentType.Data;

                    curr.RegionStart = currsize;
                    // DataEnd marks the end of the bytes taken from the file. RegionEnd also
                    // covers MinSize, so for Length 0x100 and MinSize 0x400 the region spans 0x400
                    // bytes.
                    curr.DataEnd = currsize + s.HeaderItem.Length;
                    curr.RegionEnd = currsize + Math.Max(s.HeaderItem.Length, s.HeaderItem.MinSize);

                    //16-byte align
                    currsize = (curr.RegionEnd + (16 - 1)) >> 4 << 4;




                    foreach (var reloc in s.Relocs)
                    {
                        if (reloc.Type == CSegment.Reloc.RelocType.ImportedName
                            || reloc.Type == CSegment.Reloc.RelocType.ImportedOrdinal)
                        {
                            // Offsets are relative to the segment start. Add RegionStart to get a
                            // layout address.
                            curr.ExternalRelocAddrs.Add(reloc.Offset);
                        }
                    }


                    Regions.Add(curr);
                }
            }
        }

        public class CName
        {
            public int Ordinal;
            public string Name;
        }

        public class CResidentNameTable
        {
            public List<CName> Names = new List<CName>();


            /// <summary>
            /// Records are a length byte, ASCII bytes and an ordinal word. A zero length byte ends
            /// the table.
            /// </summary>
            public void Load(int NameTableAddress, byte[] Data)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(Data));
                reader.BaseStream.Seek(NameTableAddress, SeekOrigin.Begin);
                Names = new List<CName>();

                for (byte strlen = reader.ReadByte(); strlen > 0; strlen = reader.ReadByte())
                {
                    CName name = new CName();
                    name.Name = Encoding.ASCII.GetString(reader.ReadBytes(strlen));
                    name.Ordinal = reader.ReadUInt16();
                    Names.Add(name);
                }
            }


            public override string ToString()
            {
                StringBuilder result = new StringBuilder();

                foreach (var n in Names)
                {
                    result.AppendFormat("#{0}: {1}\r\n", n.Ordinal, n.Name);
                }

                return result.ToString();
            }

        }

        public class CNonResidentNameTable
        {
            public List<CName> Names = new List<CName>();


            /// <summary>
            /// NameTableAddress counts from the file start. The record format matches the resident
            /// table.
            /// </summary>
            public void Load(UInt32 NameTableAddress, byte[] Data)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(Data));
                reader.BaseStream.Seek(NameTableAddress, SeekOrigin.Begin);
                Names = new List<CName>();

                for (byte strlen = reader.ReadByte(); strlen > 0; strlen = reader.ReadByte())
                {
                    CName name = new CName();
                    name.Name = Encoding.ASCII.GetString(reader.ReadBytes(strlen));
                    name.Ordinal = reader.ReadUInt16();
                    Names.Add(name);
                }
            }


            public override string ToString()
            {
                StringBuilder result = new StringBuilder();

                foreach (var n in Names)
                {
                    result.AppendFormat("#{0}: {1}\r\n", n.Ordinal, n.Name);
                }

                return result.ToString();
            }
        }

        public class CImportedNameOffsetTable
        {
            public List<string> Names= new List<string>();
            public List<int> Offsets = new List<int>();

            /// <summary>
            /// Reads TableCount offset words first, then resolves each one as a length-prefixed
            /// name relative to NameTableAddress. Names[i] therefore matches Offsets[i].
            /// </summary>
            public void Load(int TableCount, int NameTableAddress, int OffsetTableAddress, byte[] Data)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(Data));
                reader.BaseStream.Seek(OffsetTableAddress, SeekOrigin.Begin);

                for (int i = 0; i < TableCount; i++)
                {
                    Offsets.Add(reader.ReadUInt16());
                }

                foreach (var offset in Offsets)
                {
                    reader.BaseStream.Seek(NameTableAddress + offset, SeekOrigin.Begin);
                    byte len = reader.ReadByte();
                    Names.Add(Encoding.ASCII.GetString(reader.ReadBytes(len)));
                }
            }

            public override string ToString()
            {
                StringBuilder result = new StringBuilder();

                int i = 0;
                foreach (var n in Names)
                {
                    // Shows a 1-based number to match ModuleTableIndex.
                    result.AppendFormat("#{0}: {1} ({2:X}h)\r\n", i+1, n, Offsets[i]);
                    i++;
                }

                return result.ToString();
            }
        }

        public class Export
        {
            public int Ordinal;
            public string Name;
            public string DisplayName;

            public int Segment;
            public int Offset;
        }

        public class Import
        {
            public string Module;
            public int Ordinal;
            public string Name;

            public string DisplayName;
        }

        /// <summary>
        /// Base for all resource kinds. Data holds the whole file, not just the resource bytes, and
        /// the subclasses seek into it themselves.
        /// </summary>
        public class CResource
        {
            public byte[] Data = null;
            public CResourceTable.CTypeInfo HeaderItem = null;

            /// <summary>
            /// Creates one object per name record, choosing the subclass from the numeric type id.
            /// Unknown or named types get a plain CResource.
            /// </summary>
            public static List<CResource> LoadList(CResourceTable ResourceTable, byte[] Data)
            {
                List<CResource> result = new List<CResource>();

                foreach (var item in ResourceTable.TypeInfo)
                {
                    foreach (var nameinfo in item.NameInfo)
                    {
                        CResource res = null;

                        switch (item.TypeID)
                        {
                            case 0x8001: res = new CCursorResource(); break;
                            case 0x8002: res = new CBitmapResource(); break;
                            case 0x8003: res = new CIconResource(); break;
                            case 0x8004: res = new CMenuResource(); break;
                            case 0x8005: res = new CDialogResource(); break;
                            case 0x8006: res = new CStringResource(); break;
                            case 0x8007: res = new CFontDirResource(); break;
                            case 0x8008: res = new CFontResource(); break;
                            case 0x8009: res = new CAcceleratorResource(); break;
                            case 0x800A: res = new CRcDataResource(); break;
                            case 0x800C: res = new CGroupCursorResource(); break;
                            case 0x800E: res = new CGroupIconResource(); break;
                            default:
                                res = new CResource();
                                break;
                        }

                        if (res != null)
                        {
                            // Each subclass multiplies the stored offset by the unit size in bytes.
                            res.Load(item, nameinfo, ResourceTable.GetAlignmentSize(), Data);
                            result.Add(res);
                        }
                    }
                }

                return result;
            }

            public virtual void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                HeaderItem = Resource;
                this.Data = Data;
            }
        }

        public class CCursorResource : CResource
        {
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);
            }
        }

        public class CBitmapResource : CResource
        {
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);
            }
        }

        public class CIconResource : CResource
        {
            public uint Size;
            public int Width;
            public int Height;
            public int Planes;
            public int BitCount;
            public uint Compression;
            public uint SizeImage;
            public int Xppm;
            public int Yppm;
            public uint ClrUsed;
            public uint ClrImportant;

            public class RgbQuad
            {
                public byte Blue;
                public byte Green;
                public byte Red;
                public byte Reserved;
                public System.Drawing.Color Color;
            }
            public List<RgbQuad> ColorTable = null;
            public byte[] AndMask = null;
            public byte[] XorMask = null;
            public System.Drawing.Bitmap AndMaskImage = null;
            public System.Drawing.Bitmap XorMaskImage = null;
            public System.Drawing.Bitmap IconImage = null;

            private List<System.Drawing.Color> _BWColorTable = null;

            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);

                //From the .ICO format:
                //https://en.wikipedia.org/wiki/ICO_(file_format)#Icon_image
                //
                //"OS/2 Bitmap array structure
                //The documentation of the .ico format states that a BMP is essentially 
                //in its in-memory format. The .ico files directory structure address 
                //the bytes starting with the BITMAPINFOHEADER structure. However, the 
                //ICO documentation uses the newer OS/2 Bitmap Array (BMP files) " up 
                //to and including Windows 3.0.[11] The OS/2 Bitmap Array (BA)[12] header 
                //preceeds the BITMAPINFOHEADER structure and contains a 14-byte (16-bit word) 
                //header that is composed of the magic number "BA" at the start of the file 
                //and the ability for a BMP file to link together a series of multiple icons, 
                //pointer screens, or other bitmaps into a queue. This queue is known as a 
                //bitmap array (BA) and the 14-byte OS/2 Bitmap Array header overlays XOR and 
                //AND mask header data but contains the biSizeImage field length as the sum 
                //of the AND mask and XOR mask block lengths.[13] The bfType field of a bitmap 
                //array header, is set to [BA] denoting the first bitmap in the array."

                BinaryReader reader = new BinaryReader(new MemoryStream(Data));

                // The resource offset is in alignment units. For example, offset 0x20 with
                // 512-byte units starts at 0x4000.
                reader.BaseStream.Seek(NameInfo.Offset * AlignmentSize, SeekOrigin.Begin);


                // The header fields are read in file order, so the palette follows immediately
                // after them.
                Size = reader.ReadUInt32(); //40
                Width = reader.ReadInt32();
                Height = reader.ReadInt32();
                Planes = reader.ReadUInt16();
                BitCount = reader.ReadUInt16();
                Compression = reader.ReadUInt32();
                SizeImage = reader.ReadUInt32();
                Xppm = reader.ReadInt32();
                Yppm = reader.ReadInt32();
                ClrUsed = reader.ReadUInt32();
                ClrImportant = reader.ReadUInt32();

                int coltablelength = 0;

                // A palette is present only for 1 to 23 bits per pixel and holds 2^BitCount
                // entries. For example, 4 bpp reads 16 four-byte entries. At 24 bpp or above no
                // palette is read.
                if (BitCount > 0 && BitCount < 24)
                {
                    coltablelength= (int)Math.Pow(2.0, BitCount);
                }

                ColorTable = new List<RgbQuad>();

                for (int i = 0; i < coltablelength; i ++)
                {
                    RgbQuad col = new RgbQuad();

                    col.Blue = reader.ReadByte();
                    col.Green = reader.ReadByte();
                    col.Red = reader.ReadByte();
                    col.Reserved = reader.ReadByte();

                    col.Color = System.Drawing.Color.FromArgb(col.Red, col.Green, col.Blue);

                    ColorTable.Add(col);
                }

                // Height covers both masks, so each mask has Height / 2 rows. Each row is padded
                // to a multiple of four bytes. For example, width 32 at 4 bpp gives 16 bytes per
                // row, and with Height 64 that is 32 rows or 512 bytes.
                long xorbits = (long)Width * BitCount;
                int xorbytelength = CheckedMaskLength((Height / 2) * ((xorbits + 31) / 32 * 4), reader);
                XorMask = reader.ReadBytes(xorbytelength);
                

                // The AND mask uses 1 bit per pixel, also in four-byte rows. For example, width 32
                // and Height 64 give 4 bytes x 32 rows = 128 bytes. It follows the XOR mask directly.
                int andbytelength = CheckedMaskLength((Height / 2) * ((Width + 31L) / 32 * 4), reader);
                AndMask = reader.ReadBytes(andbytelength);

                XorMaskImage = BitmapUtilities.GetImageFromBytes(XorMask, Width, Height / 2, BitCount, ToColorList(ColorTable));
                AndMaskImage = BitmapUtilities.GetImageFromBytes(AndMask, Width, Height / 2, 1, BWColorTable());

                IconImage = BitmapUtilities.CreateIconFromMasks(System.Drawing.Color.White, AndMaskImage, XorMaskImage);
            }

            /// <summary>
            /// Rejects a negative size (for example from a negative Height) or one longer than the
            /// bytes left in the stream, by throwing InvalidDataException. Otherwise the value fits
            /// in int.
            /// </summary>
            private static int CheckedMaskLength(long length, BinaryReader reader)
            {
                if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                {
                    throw new InvalidDataException("Icon mask extends beyond the end of the file");
                }
                return (int)length;
            }

            /// <summary>
            /// Two-entry palette for the 1-bit mask: index 0 is black, index 1 is white. Created
            /// once and reused.
            /// </summary>
            private List<System.Drawing.Color> BWColorTable()
            {
                if (_BWColorTable == null)
                {
                    _BWColorTable = new List<System.Drawing.Color> { System.Drawing.Color.Black, System.Drawing.Color.White };
                }
                return _BWColorTable;
            }

            private List<System.Drawing.Color> ToColorList(List<RgbQuad> ColorTable)
            {
                var result = new List<System.Drawing.Color>();

                foreach (var item in ColorTable)
                {
                    result.Add(item.Color);
                }
                return result;
            }
        }

        public class CMenuResource : CResource
        {
            [Flags] public enum MenuFlags
            {
                MF_GRAYED = 0x0001,
                MF_DISABLED = 0x0002,
                MF_CHECKED = 0x0008,
                MF_USECHECKBITMAPS = 0x0200,
                MF_BITMAP = 0x0004,
                MF_OWNERDRAW = 0x0100,
                MF_POPUP = 0x0010,
                MF_MENUBARBREAK = 0x0020,
                MF_MENUBREAK = 0x0040,
                MF_HILITE = 0x0080,
                MF_SYSMENU = 0x2000,
                MF_HELP = 0x4000,
                MF_MOUSESELECT = 0x8000,
                /// <summary>
                /// Shares its value with MF_HILITE. IsEnd tests this bit.
                /// </summary>
                MF_END = 0x0080
            }

            public class CMenuItem
            {
                public int Flags;
                public int MenuId;
                public string Name = "";

                public List<CMenuItem> Children = new List<CMenuItem>();

                public bool IsGrayed { get { return (Flags & (int)MenuFlags.MF_GRAYED) > 0; } }
                public bool IsDisabled { get { return (Flags & (int)MenuFlags.MF_DISABLED) > 0; } }
                public bool IsChecked { get { return (Flags & (int)MenuFlags.MF_CHECKED) > 0; } }
                public bool IsPopup { get { return ((Flags & (int)MenuFlags.MF_POPUP) > 0); } }
                public bool IsEnd { get { return ((Flags & (int)MenuFlags.MF_END) > 0); } }
            }

            public CMenuItem RootItem = null;

            /// <summary>
            /// Builds a tree under RootItem. A popup opens a level, and an item carrying the end
            /// bit closes the current level and any enclosing levels that were also last.
            /// </summary>
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);

                BinaryReader reader = new BinaryReader(new MemoryStream(Data));

                reader.BaseStream.Seek(NameInfo.Offset * AlignmentSize, SeekOrigin.Begin);

              
               
                // Skips the 4-byte menu header before the first item.
                reader.ReadUInt32();
                /*
                typedef struct _IMAGE_RESOURCE_MENU_HEADER {
                    unsigned short wVersion;
                    unsigned short cbHeaderSize;
                } structRESOURCEHEADER;
                */

                /*
                https://docs.microsoft.com/en-us/windows/win32/menurc/menu-resource?redirectedfrom=MSDN
                MENUITEM  [optionlist] { MenuId [, "text" [, optionlist]] }
                POPUP  [optionlist] { menu-item-statements }


                The optionlist has the following general format:
                STRINGTABLE {
                    // separator-and-optional-string-indicator  unique-string-identifier  , "displayable-name"
                    3 "Menu one"
                    3 ,"Menu two"
                    3 ,"Menu three"
                    1 101, "Enabled menu item"
                    4 102, "Greyed out menu item"
                    2 "Separator, no ID or displayable item"
                    1 111, "Subtest one"
                    5 112, "Subtest two"
                    1 113, "Subtest three"

                }
                */

                CMenuItem parent = null;

                Stack<CMenuItem> parents = new Stack<CMenuItem>();

                if (RootItem == null)
                {
                    RootItem = new CMenuItem();
                }
                parent = RootItem;

                // The end position is in the same units as the offset, scaled to bytes. Parsing
                // never reads past it.
                int endpos = (NameInfo.Offset + NameInfo.Length) * AlignmentSize;

                while (reader.BaseStream.Position < endpos) // ($280 up to $2F0) )
                {
                    // typedef struct _IMAGE_RESOURCE_MENU_ITEM {
                    //    unsigned short wItemFlags;
                    //    unsigned short wMenuId;
                    //    WCHAR szText[];
                    //} structMENUITEM;

                    CMenuItem item = new CMenuItem();

                    item.Flags = reader.ReadUInt16(); //always starts with 8000h
                                                      //(optional) item ID (not in [POPUP] type of menu item)
                    if (!item.IsPopup)
                    {
                        item.MenuId = reader.ReadUInt16();
                    }
                    //LPTSTR unicode null terminated name string

                    byte[] ch = new byte[1];

                    // Names are single-byte, NUL-terminated text read one character at a time.
                    while ((ch[0] = reader.ReadByte()) != 0)
                    {
                        item.Name += Encoding.ASCII.GetString(ch);
                    }

                    if (parent != null)
                    {
                        parent.Children.Add(item);
                    }


                    // Later items become children of this popup until an item with the end bit
                    // closes it.
                    if (item.IsPopup)
                    {
                        parents.Push(parent);
                        parent = item;
                    }
                    else if (item.IsEnd)
                    {
                        // Climbs back up while the closed level was itself the last item of its
                        // parent. An empty stack means the top level has ended.
                        do
                        {
                            item = parent;

                            if (parents.Count == 0)
                            {
                                return;
                            }
                            parent = parents.Pop();
                        }
                        while (item.IsEnd);
                    }
                }
            }
        }

        /*
        DIALOG MODULE_IDENTIFIER, TWO_BYTES
DIALOG is an eight-byte structure which appears only once in whole
Dialog resource, before any DIALOG_TEMPLATE structures.

BYTE NUMBER_OF_ITEMS
This is a one-byte integer indicating the number of INFO structures
which appear under the DIALOG.

FOUR_BYTES STYLE
The STYLE of this dialog. This is a bit mask based on what is
presumably a predefined set of resource style flags.

WORD X
WORD Y
WORD CX
WORD CY
The coordinates and dimensions of the dialog's window, in dialog
units.

SZ_OR_0 MENU_NAME
The name of this dialog's menu, specified as a (NUL-padded) string
if the resource identifier was a string or a BWORD ordinal (see
BWORD (special)) if it was a number.
BWORD (special)?str,number
If the first byte is 0xFF then this word should be interpreted as
a number. In this case, DO NOT read another byte to complete the
second byte, and DO NOT read the following 255 bytes - treat the
data structure as ending after the second byte. (Reading 256
bytes will not cause a problem except that something may then fail
to interpret any other parts of the structure following the extra
255 bytes, damaging the display you are attempting to generate.)
ASCIIZ (alias SZ) str,l=0..
A NUL-terminated array of bytes, whose length (including the
terminating NUL) may or may not be fixed. See ASCIIZ.

SZ_OR_0 CLASS_NAME
The name of the dialog's window class, again specified as a NUL-
padded string if the class name was explicitly named in the
resource, or a BWORD ordinal if it referred to a default Windows
class.

SZ_OR_0 CAPTION
The title or caption as given in the dialog resource.

WORD POINTSIZE
If the style calls for the use of a private font for this dialog,
'point size' is present here to give the font's point size.

SZ_OR_0 FACENAME
If the style calls for the use of a private font for this dialog,
the name of the chosen font is given here, as a NUL-padded
character string.
**NOTE**: You should read `STYLE' BEFORE reading this field (and
you need MAKE NO ATTEMPT to read `FACENAME' if `DS_SETFONT' is not
set).

DIALOG_TEMPLATE ?? (* NUMBER_OF_ITEMS)
The DIALOG_TEMPLATE structure:

DIALOG_TEMPLATE BYTE TYPE;SZ_OR_0 TITLE;WORD H_POS;WORD V_POS;
WORD WIDTH;WORD HEIGHT;WORD FLAGS;WORD ID;SZ_OR_0 PARAMETERS;
This is a collection of information about one of the controls
(dialog box items) in the whole dialog. A total of
`NUMBER_OF_ITEMS' such structures follow the DIALOG structure.

BYTE TYPE
The purpose of this structure.
DONTCARE =0 don't set this value! !!0
BUTTON =80 a pushbutton type control
SCROLLBAR =84 a scroll bar type control
EDITTEXT =81 an editing box

SZ_OR_0 TITLE
The title of this dialog item, as specified in the dialog
resource. Like `CLASS_NAME', this is a NUL-padded string if the
name was specified explicitly in the resource, or a BWORD ordinal
if it was shorthand for one of the default Windows control types
(not to be confused with the (numerical) `TYPE').

WORD H_POS
An X-coordinate, in dialog units, specifying where this control
should be placed. (Dialog units are, I presume, simply a global
setting based on the font size and so on, specified in the .RC
file. It is distinctly NOT A PIXEL VALUE.)
(This macro-expands to `DEFPUSHBUTTON', `PUSHBUTTON',
`CHECKBOX', etc., as do all the `TYPE' names (above).

WORD V_POS
A Y-coordinate, in dialog units, specifying where to put this
control.

WORD WIDTH
The width of this control, in dialog units.

WORD HEIGHT
The height of this control, in dialog units.

WORD FLAGS
Flags?

WORD ID
An identifier for this control.

SZ_OR_0 PARAMETERS
A typed parameter to the control. Note type of which is dependent
on the numerical `TYPE'. The value is all that can be
telescripted from the resource file. It is the writer's
responsibility to 'know' how to use the values naively extracted
by this method. This is often performed in the -H header file
produced when the resource file is compiled by `RC'. See also
EDIT_CONTROL, BUTTON_CONTROL and SCROLL_CONTROL.
        */
        public class CDialogResource : CResource
        {
            public uint Style;
            public int NumberOfItems;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public string MenuName = "";
            public string ClassName = "";
            public string Caption = "";
            public int PointSize = 0;
            public string FaceName = "";

            /// <summary>
            /// Reads the dialog header only: style, item count, position and size, then the menu,
            /// class and caption as NUL-terminated strings. The controls are not read.
            /// </summary>
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);

                /*
https://docs.microsoft.com/en-us/windows/win32/dlgbox/dlg-template
dialog template ::= header [ menu ] [ class ] title { controls }
menu ::= 0xFFFF ordinal | unicode string
class ::= 0xFFFF ordinal | unicode string
title ::= unicode string
                */

                BinaryReader reader = new BinaryReader(new MemoryStream(Data));

                reader.BaseStream.Seek(NameInfo.Offset * AlignmentSize, SeekOrigin.Begin);

                Style = reader.ReadUInt32();
                NumberOfItems = reader.ReadByte();
                x = reader.ReadUInt16();
                y = reader.ReadUInt16();
                cx = reader.ReadUInt16();
                cy = reader.ReadUInt16();
                byte[] ch = new byte[1];
                // Each string is read up to its NUL, so an empty name uses a single zero byte.
                while ((ch[0] = reader.ReadByte()) != 0)
                {
                    MenuName += Encoding.ASCII.GetString(ch);
                }
                while ((ch[0] = reader.ReadByte()) != 0)
                {
                    ClassName += Encoding.ASCII.GetString(ch);
                }

                while ((ch[0] = reader.ReadByte()) != 0)
                {
                    Caption += Encoding.ASCII.GetString(ch);
                }

                //pointsize and facename are not read

            }
        }

        public class CStringResource : CResource
        {
            public List<string> Strings = new List<string>();

            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);

                BinaryReader reader = new BinaryReader(new MemoryStream(Data));

                reader.BaseStream.Seek(NameInfo.Offset * AlignmentSize, SeekOrigin.Begin);

                Strings = new List<string>();

                // A string block always holds 16 entries, each a length byte followed by that many
                // bytes. Length 0 adds an empty string, so the list always has 16 items.
                for (int i = 0; i < 16; i++)
                {

                    int len = reader.ReadByte();
                    if (len > 0)
                    {
                        Strings.Add(Encoding.ASCII.GetString(reader.ReadBytes(len)));
                    }
                    else
                    {
                        Strings.Add("");
                    }

                }

            }
        }

        public class CFontDirResource : CResource
        {
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);
            }
        }

        public class CFontResource : CResource
        {
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);
            }
        }

        public class CAcceleratorResource : CResource
        {
            /*
                https://wiki.winehq.org/DeveloperFAQ
                struct rc_accelerator {
                unsigned char type;
                unsigned char flags;
                unsigned short event_message;
                unsigned short id;
                }
            */
            public List<CAccelerator> Accelerators = new List<CAccelerator>();

            /// <summary>
            /// One accelerator: a flag byte, a key word and a command id word.
            /// </summary>
            public class CAccelerator
            {
                public int Flags;
                public int Event;
                public int ID;

                public bool IsNoMenuHighlight { get { return (Flags & 2) > 0; } }
                public bool Shift { get { return (Flags & 4) > 0; } }
                public bool Ctrl { get { return (Flags & 8) > 0; } }
                public bool Alt { get { return (Flags & 0x10) > 0; } }
                public bool IsEnd { get { return (Flags & 0x80) > 0; } }

            
                /*
                https://docs.microsoft.com/en-us/previous-versions/windows/embedded/aa921409(v=msdn.10)?redirectedfrom=MSDN

                Value	Meaning
                VK_SPACE	0x0020 SPACEBAR
                VK_LEFT	    0x0025 LEFT ARROW
                VK_UP	    0x0026 UP ARROW
                VK_RIGHT	0x0027 RIGHT ARROW
                VK_DOWN	    0x0028 DOWN ARROW
                VK_SELECT	0x0029 SELECT key
                VK_PRINT	0x002A PRINT key
                VK_EXECUTE	0x002B EXECUTE key
                VK_SNAPSHOT	0x002C PRINT SCREEN key
                VK_INSERT	0x002D INS key
                VK_DELETE	0x002E DEL key
                VK_HELP	    0x002F HELP key
                VK_NUMPAD0	0x0060 Numeric keypad 0 key
                VK_NUMPAD1	0x0061 Numeric keypad 1 key
                VK_NUMPAD2	0x0062 Numeric keypad 2 key
                VK_NUMPAD3	0x0063 Numeric keypad 3 key
                VK_NUMPAD4	0x0064 Numeric keypad 4 key
                VK_NUMPAD5	0x0065 Numeric keypad 5 key
                VK_NUMPAD6	0x0066 Numeric keypad 6 key
                VK_NUMPAD7	0x0067 Numeric keypad 7 key
                VK_NUMPAD8	0x0068 Numeric keypad 8 key
                VK_NUMPAD9	0x0069 Numeric keypad 9 key
                VK_MULTIPLY	0x006A Multiply key
                VK_ADD	    0x006B Add key
                VK_SEPARATOR	0x006C Separator key
                VK_SUBTRACT	0x006D Subtract key
                VK_DECIMAL	0x006E Decimal key
                VK_DIVIDE	0x006F Divide key
                VK_F1	    0x0070 F1 key
                VK_F2	    0x0071 F2 key
                VK_F3	    0x0072 F3 key
                VK_F4	    0x0073 F4 key
                VK_F5	    0x0074 F5 key
                VK_F6	    0x0075 F6 key
                VK_F7	    0x0076 F7 key
                VK_F8	    0x0077 F8 key
                VK_F9	    0x0078 F9 key
                VK_F10	0x0079 F10 key
                VK_F11	0x007A F11 key
                VK_F12	0x007B F12 key
                VK_F13	0x007C F13 key
                VK_F14	0x007D F14 key
                VK_F15	0x007E F15 key
                VK_F16	0x007F F16 key
                VK_F17	0x0080 F17 key
                VK_F18	0x0081 F18 key
                VK_F19	0x0082 F19 key
                VK_F20	0x0083 F20 key
                VK_F21	0x0084 F21 key
                VK_F22	0x0085 F22 key
                VK_F23	0x0086 F23 key
                VK_F24	0x0087 F24 key
                VK_NUMLOCK	0x0090 NUM LOCK key
                VK_SCROLL	0x0091 SCROLL LOCK key
                */
                //this is a bit of a hack...
                public override string ToString()
                {
                    string eventname = "";

                    switch (Event)
                    {
                        case 0x0001: eventname = "LBUTTON"; break; // Left mouse button
                        case 0x0002: eventname = "RBUTTON"; break; // Right mouse button
                        case 0x0003: eventname = "CANCEL"; break; // Control-break processing
                        case 0x0004: eventname = "MBUTTON"; break; // Middle mouse button (three-button mouse)
                        case 0x0008: eventname = "BACK"; break; // BACKSPACE key
                        case 0x0009: eventname = "TAB"; break; // TAB key
                        case 0x000C: eventname = "CLEAR"; break;
                        case 0x000D: eventname = "RETURN"; break; // ENTER key
                        case 0x0010: eventname = "SHIFT"; break; // SHIFT key
                        case 0x0011: eventname = "CONTROL"; break; // CTRL key
                        case 0x0012: eventname = "MENU"; break;
                        case 0x0013: eventname = "PAUSE"; break; // PAUSE key
                        case 0x0014: eventname = "CAPITAL"; break; // CAPS LOCK key
                        case 0x001B: eventname = "ESCAPE"; break; // ESC key
                        case 0x0020: eventname = "SPACE"; break; // SPACEBAR key
                        case 0x0021: eventname = "PRIOR"; break; // PAGE UP key
                        case 0x0022: eventname = "NEXT"; break; // PAGE DOWN key
                        case 0x0023: eventname = "END"; break; // END key
                        case 0x0024: eventname = "HOME"; break;
                        case 0x0025: eventname = "LEFT"; break; // LEFT ARROW key
                        case 0x0026: eventname = "UP"; break; // UP ARROW key
                        case 0x0027: eventname = "RIGHT"; break; // RIGHT ARROW key
                        case 0x0028: eventname = "DOWN"; break; // DOWN ARROW key
                        case 0x0029: eventname = "SELECT"; break; // SELECT key
                        case 0x002A: eventname = "PRINT"; break; // PRINT key
                        case 0x002B: eventname = "EXECUTE"; break; // EXECUTE key
                        case 0x002C: eventname = "SNAPSHOT"; break; // PRINT SCREEN key
                        case 0x002D: eventname = "INSERT"; break; // INS key
                        case 0x002E: eventname = "DELETE"; break; // DEL key
                        case 0x002F: eventname = "HELP"; break; // HELP key
                        case 0x0060: eventname = "NUMPAD0"; break; // Numeric keypad 0 key
                        case 0x0061: eventname = "NUMPAD1"; break; // Numeric keypad 1 key
                        case 0x0062: eventname = "NUMPAD2"; break; // Numeric keypad 2 key
                        case 0x0063: eventname = "NUMPAD3"; break; // Numeric keypad 3 key
                        case 0x0064: eventname = "NUMPAD4"; break; // Numeric keypad 4 key
                        case 0x0065: eventname = "NUMPAD5"; break; // Numeric keypad 5 key
                        case 0x0066: eventname = "NUMPAD6"; break; // Numeric keypad 6 key
                        case 0x0067: eventname = "NUMPAD7"; break; // Numeric keypad 7 key
                        case 0x0068: eventname = "NUMPAD8"; break; // Numeric keypad 8 key
                        case 0x0069: eventname = "NUMPAD9"; break; // Numeric keypad 9 key
                        case 0x006A: eventname = "MULTIPLY"; break; // Multiply key
                        case 0x006B: eventname = "ADD"; break; // Add key
                        case 0x006C: eventname = "SEPARATOR"; break; // Separator key
                        case 0x006D: eventname = "SUBTRACT"; break; // Subtract key
                        case 0x006E: eventname = "DECIMAL"; break; // Decimal key
                        case 0x006F: eventname = "DIVIDE"; break; // Divide key
                        case 0x0070: eventname = "F1"; break; // F1 key
                        case 0x0071: eventname = "F2"; break; // F2 key
                        case 0x0072: eventname = "F3"; break; // F3 key
                        case 0x0073: eventname = "F4"; break; // F4 key
                        case 0x0074: eventname = "F5"; break; // F5 key
                        case 0x0075: eventname = "F6"; break; // F6 key
                        case 0x0076: eventname = "F7"; break; // F7 key
                        case 0x0077: eventname = "F8"; break; // F8 key
                        case 0x0078: eventname = "F9"; break; // F9 key
                        case 0x0079: eventname = "F10"; break; // F10 key
                        case 0x007A: eventname = "F11"; break; // F11 key
                        case 0x007B: eventname = "F12"; break; // F12 key
                        case 0x007C: eventname = "F13"; break; // F13 key
                        case 0x007D: eventname = "F14"; break; // F14 key
                        case 0x007E: eventname = "F15"; break; // F15 key
                        case 0x007F: eventname = "F16"; break; // F16 key
                        case 0x0080: eventname = "F17"; break; // F17 key
                        case 0x0081: eventname = "F18"; break; // F18 key
                        case 0x0082: eventname = "F19"; break; // F19 key
                        case 0x0083: eventname = "F20"; break; // F20 key
                        case 0x0084: eventname = "F21"; break; // F21 key
                        case 0x0085: eventname = "F22"; break; // F22 key
                        case 0x0086: eventname = "F23"; break; // F23 key
                        case 0x0087: eventname = "F24"; break; // F24 key
                        case 0x0090: eventname = "NUMLOCK"; break; // NUM LOCK key
                        case 0x0091: eventname = "SCROLL"; break; // SCROLL LOCK key
                        default:
                            {
                                // Letters and digits are shown as their character, so 0x41 shows
                                // as "A". Any other unmatched code is shown in hex.
                                if ((Event >= 'A' && Event <= 'Z') || (Event >= '0' && Event <= '9'))
                                {
                                    eventname = ((char)Event).ToString();
                                }
                                else
                                {
                                    eventname = string.Format("#{0:X}h", Event);
                                }
                            }
                            break;
                    }

                    return (Ctrl ? "<CTRL> " : "")
                        + (Alt ? "<ALT> " : "")
                        + (Shift ? "<SHIFT> " : "")
                        + eventname;
                }
            }

            /// <summary>
            /// Reads 5-byte records until one has flag bit 0x80. That last record is kept.
            /// </summary>
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);

                BinaryReader reader = new BinaryReader(new MemoryStream(Data));

                reader.BaseStream.Seek(NameInfo.Offset * AlignmentSize, SeekOrigin.Begin);


                bool done = false;
                while (!done)
                {
                    CAccelerator accel = new CAccelerator();
                    // The key word follows the single flag byte directly, with no padding.
                    accel.Flags = reader.ReadByte(); // $80 = end
                    accel.Event = reader.ReadUInt16();
                    accel.ID = reader.ReadUInt16();

                    if (accel.IsEnd)
                    {
                        done = true;
                    }

                    Accelerators.Add(accel);
                }
            }
        }


        public class CRcDataResource : CResource
        {
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);
            }
        }

        public class CGroupCursorResource : CResource
        {
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);
            }
        }

        public class CGroupIconResource: CResource
        {
            public override void Load(CResourceTable.CTypeInfo Resource, CResourceTable.CNameInfo NameInfo, int AlignmentSize, byte[] Data)
            {
                base.Load(Resource, NameInfo, AlignmentSize, Data);
            }
        }
    }
}
