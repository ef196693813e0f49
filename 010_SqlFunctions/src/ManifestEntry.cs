/*
 * Entry type that JarArchive creates for its list; it adds nothing to ZipEntry.
 */
namespace SqlFunctions {
	internal sealed class ManifestEntry : ZipEntry {
		public ManifestEntry() : base() {
		}
	}
}
