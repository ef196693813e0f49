/*
 * Extends ArchiveWriter so that archives carry a META-INF/ directory entry and a
 * META-INF/MANIFEST.MF entry. PrepareEntries inserts either entry when it is missing, applies the
 * stored manifest text, and raises the two pending flags that WriteEntry reads, so it must run
 * before writing. WriteEntry writes the first matching directory and manifest entries itself and
 * passes every other entry to the base class. ReadManifestText and CopyEntryData move manifestText
 * between the writer and the manifest entry, and Reset clears it.
 */
using System;

namespace MongoDbProvider
{
	internal sealed class JarManifestWriter : ArchiveWriter
	{
		/// <summary>
		/// These bytes are attached to the directory entry's header in WriteEntry and are filled
		/// once, by InitializeJarMagic from the constructor.
		/// </summary>
		private byte[] jarMagic = null;
		/// <summary>
		/// PrepareEntries sets this, and WriteEntry clears it at the first META-INF/ entry, so that
		/// header is written only once.
		/// </summary>
		private bool directoryPending = false;
		/// <summary>
		/// This is true only when PrepareEntries finds the manifest entry's q() empty, and
		/// WriteEntry then writes default manifest bytes for that entry.
		/// </summary>
		private bool manifestPending = false;

		private void InitializeJarMagic()
		{
			jarMagic = new byte[4];

			jarMagic[0] = unchecked((byte) 0xfe);
			jarMagic[1] = unchecked((byte) 0xca);
			jarMagic[2] = unchecked((byte) 0x00);
			jarMagic[3] = unchecked((byte) 0x00);
		}

		/// <summary>
		/// An empty string means no override is applied in PrepareEntries or CopyEntryData.
		/// </summary>
		private string manifestText = "";

		public JarManifestWriter(object source, object options) : base(source, options)
		{

			this.InitializeJarMagic();

			this.D("UTF-8");

			// M is assigned only when the source is an ArchiveSource, and any other source leaves
			// it untouched.
			if (source is ArchiveSource)
			{
				this.M = (ArchiveSource)source;
			}
		}


		private byte[] GetDefaultManifest()
		{
			string text = "Manifest-Version: 1.0\n\n";
			byte[] bytes = Asn1Utilities.vC(text);
			return bytes;
		}

		public string GetManifestText()
		{
			string text = this.manifestText;
			return text;
		}

		public void SetManifestText(string text)
		{
			if (this.cid == 2)
			{
				this.u(125,"Component is busy.");
			}

			this.manifestText = this.Z(text);
		}

		protected internal override void InitializeEntries()
		{
			this.h.Add(new ArchiveEntry());
		}

		public override void PrepareEntries()
		{
			if (this.x())
			{
				this.u(125,"Component is busy.");
			}

			int directoryIndex = -1;
			int manifestIndex = -1;

			// The scan stops as soon as both entries are found, and names are compared
			// upper-cased, with or without a leading slash.
			for (int index = 0; (index < this.h.v()) && ((directoryIndex == -1) || (manifestIndex == -1)); index++)
			{
				string name = ((ArchiveEntry)this.h.q(index)).a();
				if (name.ToUpper().Equals("META-INF/"))
				{
					directoryIndex = index;
				}
				else if (name.ToUpper().Equals("/META-INF/"))
				{
					directoryIndex = index;
				}
				else if (name.ToUpper().Equals("META-INF/MANIFEST.MF") || name.ToUpper().Equals("/META-INF/MANIFEST.MF"))
				{
					manifestIndex = index;
				}
			}

			// A missing manifest is created at index 0 holding the current manifest text.
			if (manifestIndex == -1)
			{
				this.h.H(0, new ArchiveEntry());
				((ArchiveEntry) this.h.q(0)).g("META-INF/MANIFEST.MF");
				((ArchiveEntry) this.h.q(0)).m(this.manifestText);
				((ArchiveEntry) this.h.q(0)).v(32);
				((ArchiveEntry) this.h.q(0)).H("");
				manifestIndex = 0;
			}

			// The directory entry also goes to index 0, ahead of the manifest, so the manifest's
			// index moves up by one: a manifest just created at 0 ends up at 1.
			if (directoryIndex == -1)
			{
				this.h.H(0, new ArchiveEntry());
				((ArchiveEntry) this.h.q(0)).g("META-INF/");
				((ArchiveEntry) this.h.q(0)).m("");
				((ArchiveEntry) this.h.q(0)).v(16);
				((ArchiveEntry) this.h.q(0)).H("");
				manifestIndex++;
			}

			// Stored text that is not empty also replaces the content of a manifest entry that
			// already existed.
			if (!this.manifestText.Equals(""))
			{
				((ArchiveEntry)this.h.q(manifestIndex)).m(this.manifestText);
			}

			this.directoryPending = true;
			this.manifestPending = ((ArchiveEntry)this.h.q(manifestIndex)).q().Equals("");

			base.PrepareEntries();
		}

		public override void ReadManifestText()
		{
			base.ReadManifestText();
			// The text is cleared first so that an archive with no manifest entry leaves it empty,
			// and the first match of either spelling wins.
			this.manifestText = "";

			for (int index = 0; index < this.h.v(); index++)
			{
				string name = ((ArchiveEntry) this.h.q(index)).a().ToUpper();

				if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF"))
				{
					this.manifestText = ((ArchiveEntry) this.h.q(index)).q();
					break;
				}
			}
		}

		protected internal override void WriteEntry(int index, IBitWriter writer)
		{
			string name = ((ArchiveEntry)this.h.q(index)).a().ToUpper();

			// Each special entry is handled only while its flag is set, and only the name without
			// a leading slash matches here.
			if (this.directoryPending)
			{
				if (name.Equals("META-INF/"))
				{
					this.g(index, new bool[1]);
					
					this.directoryPending = false;
					RecordHeader header = new RecordHeader("META-INF/");
					header.Bk(this.jarMagic);
					header.B(8);
					header.pV();
					header.BG(16);
					writer.ResetPosition(header);
					writer.WriteNewLine();
					this.p(index);

					return;
				}
			}

			if (this.manifestPending)
			{
				if (name.Equals("META-INF/MANIFEST.MF"))
				{
					this.g(index, new bool[1]);
					
					this.manifestPending = false;
					RecordHeader header = new RecordHeader("META-INF/MANIFEST.MF");
					header.B(8);
					header.pV();
					writer.ResetPosition(header);
					// The fixed default manifest from GetDefaultManifest is written, followed by a
					// new line.
					byte[] manifest = this.GetDefaultManifest();
					writer.WriteBytes(manifest, 0, manifest.Length);
					writer.WriteNewLine();
					this.p(index);

					return;
				}
			}

			base.WriteEntry(index, writer);
		}

		protected internal override void CopyEntryData(int index)
		{
			string name = ((ArchiveEntry)this.h.q(index)).a().ToUpper();

			// The stored text is used only for a manifest entry when that text is not empty and l
			// is false, and every other entry is copied by the base class.
			if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && (!this.manifestText.Equals("") && !((ArchiveOptions)this).l))
			{
				try
				{
					this.u(this.manifestText, this.manifestText, this.Q.O(index), this.Q.c(index).pc(), index);
				}
                catch (System.IO.IOException ex)
				{
					// An IOException from copying the text is passed to i instead of propagating.
					this.i(ex);
				}

			}
			else
			{
				base.CopyEntryData(index);
			}
		}

		public override void Reset()
		{
			base.Reset();
			// After the base reset, the stored text is cleared and the constructor's D("UTF-8")
			// call is repeated.
			this.SetManifestText("");
			this.D("UTF-8");
		}
	}
}
