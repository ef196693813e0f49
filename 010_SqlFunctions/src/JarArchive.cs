/*
 * Extends ZipArchive so that a compress run adds a META-INF/ directory entry and a
 * META-INF/MANIFEST.MF entry when the list lacks them. ExecuteOperation inserts the missing ones
 * at the front and sets two one-shot flags. SaveEntry then writes those entries itself before
 * deferring to the base. The manifest field is shared: OpenArchive fills it, SetManifestText sets
 * it, and ProcessEntry hands it to AddEntry during extraction.
 */
namespace SqlFunctions {
	internal sealed class JarArchive : ZipArchive {
		private byte[] extraField;
		/// <summary>
		/// Set by ExecuteOperation and cleared on first use in SaveEntry, so a later entry with the
		/// same name goes to base.SaveEntry.
		/// </summary>
		private bool writeMetaInfDirectory;
		private bool writeDefaultManifest;
		
		private void InitExtraField()
		{
			this.extraField = new byte[4];
			this.extraField[0] = (byte)254;
			this.extraField[1] = (byte)202;
			this.extraField[2] = (byte)0;
			this.extraField[3] = (byte)0;
		}
		private string manifest = "";
		
		public JarArchive(object owner, object config) : base(owner, config) {
			this.InitExtraField();
			this.SetEncoding("UTF-8");
			if (owner is ResultSetBase2) {
				progressHandler = (ResultSetBase2)owner;
			}
		}
		
		private byte[] GetDefaultManifest()
		{
			string text = "Manifest-Version: 1.0\n\n";
			return StringHelper.ta(text);
		}
		
		public string GetManifestText()
		{
			return manifest;
		}
		
		public void SetManifestText(string value)
		{
			// State 2 is set by ZipArchive.ExecuteOperation while writing, so the manifest cannot
			// change mid-run.
			if (state == 2) {
				this.ThrowError(125, "Component is busy.");
			}
			manifest = this.ToArchivePath(value);
		}

		protected internal override void CreateEntry()
		{
			entries.Add(new ManifestEntry());
		}
		
		public override void ExecuteOperation()
		{
			if (((ArchiveOperationBase)this).IsBusy()) {
				this.ThrowError(125, "Component is busy.");
			}
			// The first match of each wins, and the loop stops once both indexes are found.
			int directoryIndex = -1;
			int manifestIndex = -1;
			for (int i = 0; i < entries.F() && (directoryIndex == -1 || manifestIndex == -1); i++) {
				string name = ((ManifestEntry)entries.x(i)).F();
				if (name.ToUpper().Equals("META-INF/")) {
					directoryIndex = i;
				} else if (name.ToUpper().Equals("/META-INF/")) {
					directoryIndex = i;
				} else if (name.ToUpper().Equals("META-INF/MANIFEST.MF") || name.ToUpper().Equals("/META-INF/MANIFEST.MF")) {
					manifestIndex = i;
				}
			}
			// Both inserts go to index 0, so a missing directory lands ahead of the manifest and
			// manifestIndex moves up one; with neither present, the directory is at 0 and the
			// manifest at 1.
			if (manifestIndex == -1) {
				entries.x(0, new ManifestEntry());
				((ManifestEntry)entries.x(0)).a("META-INF/MANIFEST.MF");
				((ManifestEntry)entries.x(0)).x(manifest);
				((ManifestEntry)entries.x(0)).W(32);
				((ManifestEntry)entries.x(0)).I("");
				manifestIndex = 0;
			}
			if (directoryIndex == -1) {
				entries.x(0, new ManifestEntry());
				((ManifestEntry)entries.x(0)).a("META-INF/");
				((ManifestEntry)entries.x(0)).x("");
				((ManifestEntry)entries.x(0)).W(16);
				((ManifestEntry)entries.x(0)).I("");
				manifestIndex++;
			}
			if (!manifest.Equals("")) {
				((ManifestEntry)entries.x(manifestIndex)).x(manifest);
			}
			this.writeMetaInfDirectory = true;
			// An empty o() value on the manifest entry makes SaveEntry write GetDefaultManifest's
			// bytes instead of going through base.SaveEntry.
			writeDefaultManifest = ((ManifestEntry)entries.x(manifestIndex)).o().Equals("");
			base.ExecuteOperation();
		}
		
		public override void OpenArchive()
		{
			base.OpenArchive();
			// Cleared first so that reopening an archive without a manifest entry does not keep
			// the previous text.
			manifest = "";
			for (int i = 0; i < entries.F(); i++) {
				string name = ((ManifestEntry)entries.x(i)).F().ToUpper();
				if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) {
					manifest = ((ManifestEntry)entries.x(i)).o();
					break;
				}
			}
		}
		
		protected internal override void SaveEntry(int index, IStreamWriter2 sink)
		{
			string name = ((ManifestEntry)entries.x(index)).F().ToUpper();
			EntryHeader header;
			byte[] data;
			// Only the exact upper-cased name META-INF/ matches here; a name with a leading slash
			// falls through to base.SaveEntry.
			if (this.writeMetaInfDirectory && name.Equals("META-INF/")) {
				this.NotifyEntryStatus(index, new bool[1]);
				this.writeMetaInfDirectory = false;
				header = new EntryHeader("META-INF/");
				header.fL(this.extraField);
				header.y(8);
				header.Bl();
				header.fQ(16);
				sink.FlushPending(header);
				sink.Finish();
				NotifyEntryDone(index);
				return;
			}
			if (writeDefaultManifest && name.Equals("META-INF/MANIFEST.MF")) {
				this.NotifyEntryStatus(index, new bool[1]);
				writeDefaultManifest = false;
				header = new EntryHeader("META-INF/MANIFEST.MF");
				header.y(8);
				header.Bl();
				sink.FlushPending(header);
				data = this.GetDefaultManifest();
				sink.WriteBlock(data, 0, data.Length);
				sink.Finish();
				NotifyEntryDone(index);
				return;
			}
			base.SaveEntry(index, sink);
		}
		
		protected internal override void ProcessEntry(int index)
		{
			string name = ((ManifestEntry)entries.x(index)).F().ToUpper();
			// Manifest entries go to AddEntry with the stored manifest text in the argument where
			// ZipArchive.ProcessEntry passes the entry's F() value.
			if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && !manifest.Equals("") && !aborted) {
				try {
					string path = ((ManifestEntry)entries.x(index)).o();
					this.AddEntry(path, manifest, Writer.OpenEntryStream(index), Writer.GetEntry(index).Bq(), index);
				} catch (System.IO.IOException ex) {
					this.ThrowWrapped(ex);
				}
			} else {
				base.ProcessEntry(index);
			}
		}
		
		public override void Reset()
		{
			base.Reset();
			this.SetManifestText("");
			SetEncoding("UTF-8");
		}
	}
}
