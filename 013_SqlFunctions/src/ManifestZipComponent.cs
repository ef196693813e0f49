/*
 * Makes sure the item list holds a META-INF/ directory entry and a META-INF/MANIFEST.MF entry, and
 * writes both in its own way. Run scans the items, inserts whichever entry is missing at the
 * front, and arms two one-shot flags. The overridden WriteEntry then consumes those flags, writing
 * a header-only directory entry and a generated manifest body in place of the base handling.
 * BeginOperation copies the loaded manifest item's value into manifestText. ExtractItem uses
 * manifestText for the manifest entry, and SetManifestText and Reset change it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.IO.Compression;
using System.Text;
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class ManifestZipComponent: ZipComponent{

        
        /// <summary>
        /// Extra-field bytes attached only to the generated META-INF/ directory header.
        /// InitDirectoryExtra fills them once, from the constructor.
        /// </summary>
        private byte[] directoryExtra = null;
        
        private void InitDirectoryExtra() {
            directoryExtra = new byte[] {0xfe, 0xca, 00, 00};
            ;
        }
        
        /// <summary>
        /// The base constructor keeps the listener when it is an IStatusReporter; the check below
        /// replaces it when it is an ExtractorBase. UTF-8 is the default name encoding, and Reset
        /// restores it.
        /// </summary>
        public ManifestZipComponent(object listener, object owner): base(listener, owner) {
            InitDirectoryExtra();
            SetEncodingName("UTF-8");
            if (listener is ExtractorBase) {
                ((ArchiveOperationBase) this).Listener = (ExtractorBase) listener;
                ;
            }
            ;
        }

        /// <summary>
        /// Builds the body written for a generated manifest: the string "Manifest-Version: 1.0\n\n"
        /// converted with Utf8Encoder.xM.
        /// </summary>
        private byte[] BuildManifest() {
            byte[] manifest;
            StringBuilder mf = new StringBuilder();
            mf.Append("Manifest-Version: 1.0");
            mf.Append("\n");
            mf.Append("\n");
            string content = mf.ToString();
            manifest = Utf8Encoder.xM(content);
            return (manifest);
        }

        /// <summary>
        /// An empty string means no manifest text is known, which turns off the override in Run and
        /// the special case in ExtractItem.
        /// </summary>
        private string manifestText = "";

        /// <summary>
        /// One-shot flags armed by Run and cleared by WriteEntry at the first matching item, so at
        /// most one directory and one manifest entry per run take the generated path.
        /// </summary>
        private bool writeDirectoryEntry = false;
        
        private bool writeManifestEntry = false;
        
        public string ResetItemTimes() {
            string value = this.manifestText;
            return (value);
        }
        
        public void SetManifestText(string text) {
            // State 2 is the value the base Run sets while writing, so the text cannot change
            // during a write.
            if (State == 2) {
                ThrowError(125, "Component is busy.");
                ;
            }
            ;
            this.manifestText = SetCharset(text);
            ;
        }
        
        /// <summary>
        /// Item factory used by the base and by LoadEntries; every cast to ManifestEntryItem in
        /// this class relies on it.
        /// </summary>
        protected internal override void AddItem() {
            Items.Add((new ManifestEntryItem()));
        }
        
        public override void Run() {
            if (IsBusy()) {
                ThrowError(125, "Component is busy.");
                ;
            }
            ;
            int manifestIndex = -1;
            int infoIndex = -1;
            // Names are compared upper-cased, with or without a leading slash, and the loop stops
            // once both positions are known. manifestIndex holds the directory entry's position.
            for (int i = 0; i < Items.GetCount() && (manifestIndex == -1 || infoIndex == -1); ++i) {
                string filename = ((ManifestEntryItem) Items.GetAt(i)).x();
                if (filename.ToUpper().Equals("META-INF/")) {
                    manifestIndex = i;
                }
                else {
                    if (filename.ToUpper().Equals("/META-INF/")) {
                        manifestIndex = i;
                    }
                    else {
                        if (filename.ToUpper().Equals("META-INF/MANIFEST.MF") || filename.ToUpper().Equals("/META-INF/MANIFEST.MF")) {
                            infoIndex = i;
                            ;
                        }
                        ;
                    }
                    ;
                }
                ;
            }
            // Each missing entry is inserted at position 0, the manifest first. With an empty list
            // both are inserted, giving [META-INF/, META-INF/MANIFEST.MF] with infoIndex ending at
            // 1.
            if (infoIndex == -1) {
                Items.InsertAt(0, new ManifestEntryItem());
                ((ManifestEntryItem) Items.GetAt(0)).I("META-INF/MANIFEST.MF");
                ((ManifestEntryItem) Items.GetAt(0)).r(manifestText);
                ((ManifestEntryItem) Items.GetAt(0)).U(32);
                ((ManifestEntryItem) Items.GetAt(0)).J("");
                infoIndex = 0;
            }
            ;
            // The value 16 carries the 0x0010 bit that ZipComponent's BuildEntryHeader and
            // ExtractItem treat as a directory.
            if (manifestIndex == -1) {
                Items.InsertAt(0, new ManifestEntryItem());
                ((ManifestEntryItem) Items.GetAt(0)).I("META-INF/");
                ((ManifestEntryItem) Items.GetAt(0)).r("");
                ((ManifestEntryItem) Items.GetAt(0)).U(16);
                ((ManifestEntryItem) Items.GetAt(0)).J("");
                // Inserting ahead of the manifest shifts it one place, so infoIndex must follow
                // it, whether the manifest was found or inserted.
                infoIndex++;
            }
            ;
            // Non-empty text replaces the manifest item's value even when that item was already in
            // the list.
            if (!manifestText.Equals("")) {
                ((ManifestEntryItem) Items.GetAt(infoIndex)).r(manifestText);
                ;
            }
            ;
            this.writeDirectoryEntry = true;
            // The generated body is used only when the manifest item's V() is empty; otherwise
            // base.WriteEntry writes that item normally.
            writeManifestEntry = ((ManifestEntryItem) Items.GetAt(infoIndex)).V().Equals("");
            base.Run();
            ;
        }
        
        public override void BeginOperation() {
            base.BeginOperation();
            // Cleared first so an archive without a manifest does not keep text from an earlier
            // archive; only the first matching item is read.
            manifestText = "";
            for (int i = 0; i < Items.GetCount(); ++i) {
                string filename = ((ManifestEntryItem) Items.GetAt(i)).x().ToUpper();
                if (filename.Equals("META-INF/MANIFEST.MF") || filename.Equals("/META-INF/MANIFEST.MF")) {
                    manifestText = ((ManifestEntryItem) Items.GetAt(i)).V();
                    break;
                }
                ;
            }
            ;
        }
        
        protected internal override void WriteEntry(int pos, IWriter writer) {
            string name = ((ManifestEntryItem) Items.GetAt(pos)).x().ToUpper();
            // Matches only the exact upper-cased name, so "/META-INF/" goes to the base path. The
            // entry is header-only, which is why bu() follows on() with no data.
            if (this.writeDirectoryEntry && name.Equals("META-INF/")) {
                int itemIndex;
                itemIndex = pos;
                bool[] excluded = new bool[1];
                NotifyEntry(itemIndex, excluded);
                this.writeDirectoryEntry = false;
                IZipEntry entry = new IZipEntry("META-INF/");
                entry.pW(directoryExtra);
                entry.p(8);
                entry.Af();
                entry.pd(16);
                writer.on(entry);
                writer.bu();
                NotifyStep(pos);
                return;
            }
            ;
            // Clearing the flag means any later item with the same name goes through
            // base.WriteEntry.
            if (writeManifestEntry && name.Equals("META-INF/MANIFEST.MF")) {
                int itemIndex;
                itemIndex = pos;
                bool[] excluded = new bool[1];
                NotifyEntry(itemIndex, excluded);
                writeManifestEntry = false;
                IZipEntry entry = new IZipEntry("META-INF/MANIFEST.MF");
                entry.p(8);
                entry.Af();
                writer.on(entry);
                byte[] data = this.BuildManifest();
                writer.Xo(data, 0, data.Length);
                writer.bu();
                NotifyStep(pos);
                return;
            }
            ;
            base.WriteEntry(pos, writer);
            ;
        }
        
        protected internal override void ExtractItem(int pos) {
            string name = ((ManifestEntryItem) Items.GetAt(pos)).x().ToUpper();
            // With known text, the manifest entry goes to AddEntry with manifestText as both
            // target and name; an IOException goes to HandleException rather than propagating.
            if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && !manifestText.Equals("") && Aborted == false) {
                try {
                    AddEntry(manifestText, manifestText, Writer.OpenEntryStream(pos), Writer.GetEntry(pos).Av(), pos);
                    ;
                }
                catch (System.IO.IOException ex) {
                    HandleException(ex);
                    ;
                }
                ;
            }
            else {
                base.ExtractItem(pos);
                ;
            }
            ;
        }
        
        /// <summary>
        /// base.Reset runs first, so the empty text and UTF-8 set afterwards override anything the
        /// base restores.
        /// </summary>
        public override void Reset() {
            base.Reset();
            SetManifestText("");
            SetEncodingName("UTF-8");
            ;
        }
        
    }
    
    /// <summary>
    /// Item type for every entry of the manifest component; it adds nothing beyond CompressionBase.
    /// </summary>
    internal sealed class ManifestEntryItem: CompressionBase {
        public ManifestEntryItem() {
            ;
        }
        
        
    }
}
