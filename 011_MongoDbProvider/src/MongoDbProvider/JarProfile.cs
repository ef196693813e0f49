/*
 * Reads profile entries and signing data from a jar-style archive at a given location, and can
 * check a signature chain before it returns a profile's text. Each reading method opens the
 * package through OpenPackage and then drives a fresh ProfileExtractor. For locations whose scheme
 * passes the http check, OpenPackage first copies the archive to a temp file once. ScanEntries
 * sorts entry names into profile files and META-INF signature, .SF and manifest names,
 * ExtractEntry loads the requested entries into memory, and ReadEntry returns their bytes.
 * Verification checks the .SF bytes against the signature entry through the cipher helper, then
 * follows the .SF and manifest digests down to the profile bytes, with ManifestReader parsing the
 * name/value pairs. The file list and manifest attributes are cached on the instance.
 */
using System;
using System.IO;

namespace MongoDbProvider {
    internal class JarProfile : ITableSource {
        /// <summary>
        /// Archive location as passed in; OpenPackage parses it as a Uri only to decide whether to
        /// download it first, and otherwise hands it unchanged to the stream opener.
        /// </summary>
        private string location;
        /// <summary>
        /// Path of the local copy of a downloaded archive. It is set only after a complete copy, so
        /// while it is empty the next OpenPackage call downloads again.
        /// </summary>
        private string downloadedPath;
        /// <summary>
        /// Cached result of GetFileList; null means the archive has not been scanned yet.
        /// </summary>
        private ItemList<string> fileList;
        /// <summary>
        /// Cached main-section manifest attributes, filled by GetManifestAttributes or as a side
        /// effect of a verified ReadProfileText.
        /// </summary>
        private TypedHashtable<string, string> manifestAttributes;

        public JarProfile(string location) {
            this.location = location;
        }

        /// <summary>
        /// Only the first call opens and scans the archive; later calls return the same cached list
        /// instance without touching the package again.
        /// </summary>
        public ItemList<string> GetFileList() {
            if (fileList == null) {
                ProfileExtractor extractor = new ProfileExtractor();
                try {
                    extractor.Open(OpenPackage());
                    extractor.ScanEntries();
                    fileList = extractor.GetSignedFileNames();
                } finally {
                    try {
                        extractor.Close();
                    } catch (Exception) {
                    }
                }
            }
            return fileList;
        }

        /// <summary>
        /// An archive with no manifest entry yields an empty table, which is cached just like a
        /// parsed one, so the archive is not reopened on later calls.
        /// </summary>
        public TypedHashtable<string, string> GetManifestAttributes() {
            if (manifestAttributes == null) {
                ProfileExtractor extractor = new ProfileExtractor();
                try {
                    extractor.Open(OpenPackage());
                    extractor.ScanEntries();
                    string mfFileName = extractor.GetMfFileName();
                    if (StringUtil.IsEmpty(mfFileName)) {
                        manifestAttributes = new TypedHashtable<string, string>();
                    } else {
                        // Extraction is what fills the extractor's in-memory entry table, so
                        // ReadEntry on a name that was not extracted first returns null.
                        extractor.ExtractEntry(mfFileName);
                        byte[] manifest = extractor.ReadEntry(mfFileName);
                        manifestAttributes = ParseManifestAttributes(manifest);
                    }
                } finally {
                    try {
                        extractor.Close();
                    } catch (Exception) {
                    }
                }
            }
            return manifestAttributes;
        }

        /// <summary>
        /// Returns null when ScanEntries found no signature entry. With verify, the .SF and
        /// signature entries are extracted together and both go to GetThumbprint; without it, only
        /// the signature entry is read and passed on its own.
        /// </summary>
        public string GetSignerThumbprint(bool verify) {
            ProfileExtractor extractor = new ProfileExtractor();
            byte[] signatureFile, signature;
            try {
                extractor.Open(OpenPackage());
                extractor.ScanEntries();
                string rsaFileName = extractor.GetRsaFileName();
                if (StringUtil.IsEmpty(rsaFileName)) {
                    return null;
                }
                if (verify) {
                    string sfFileName = extractor.GetSfFileName();
                    if (StringUtil.IsEmpty(sfFileName)) {
                        throw MessageFormatter.n("JarProfile", "Unable to find the signature file in the profile archive.", new object[0]);
                    }
                    // Callers join several entry names with '|' so that one extraction pass loads
                    // all of them.
                    extractor.ExtractEntry(sfFileName + "|" + rsaFileName);
                    signatureFile = extractor.ReadEntry(sfFileName);
                    signature = extractor.ReadEntry(rsaFileName);
                    if (signatureFile == null || signature == null) {
                        throw MessageFormatter.n("JarProfile", "Unable to find the signature file or digital signature in the profile archive.", new object[0]);
                    }
                    return GetThumbprint(signatureFile, signature);
                }
                extractor.ExtractEntry(rsaFileName);
                signature = extractor.ReadEntry(rsaFileName);
                if (signature == null) {
                    throw MessageFormatter.n("JarProfile", "Unable to read the digital signature file.", new object[0]);
                }
                // A null signatureFile selects GetThumbprint's signature-only branch.
                return GetThumbprint(null, signature);
            } finally {
                try {
                    extractor.Close();
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Throws on an empty name before opening anything. When verify is false, or the archive
        /// has no signature entry, the profile is read with no checks; otherwise every check in the
        /// chain must pass or an exception is thrown.
        /// </summary>
        public string ReadProfileText(string name, bool verify) {
            if (StringUtil.IsEmpty(name)) {
                throw MessageFormatter.n("JarProfile", "The profile name is empty.", new object[0]);
            }
            ProfileExtractor extractor = new ProfileExtractor();
            try {
                extractor.Open(OpenPackage());
                string rsaFileName = null;
                if (verify) {
                    // ScanEntries is needed only to find the signing entry names, so the
                    // unverified path skips it and extracts the profile by name directly.
                    extractor.ScanEntries();
                    rsaFileName = extractor.GetRsaFileName();
                }
                byte[] profile;
                // rsaFileName stays null when verify is false, which sends that case to the plain
                // branch below.
                if (!StringUtil.IsEmpty(rsaFileName)) {
                    string sfFileName = extractor.GetSfFileName();
                    string mfFileName = extractor.GetMfFileName();
                    if (StringUtil.IsEmpty(sfFileName) || StringUtil.IsEmpty(mfFileName)) {
                        throw MessageFormatter.n("JarProfile", "Unable to find the signature file or manifest in the profile archive.", new object[0]);
                    }
                    // A single pass extracts the profile together with all three signing entries,
                    // so the archive is read only once.
                    extractor.ExtractEntry(StringUtil.th("{0}|{1}|{2}|{3}", new string[] { name, rsaFileName, sfFileName, mfFileName }));
                    byte[] signature = extractor.ReadEntry(rsaFileName);
                    byte[] signatureFile = extractor.ReadEntry(sfFileName);
                    byte[] manifest = extractor.ReadEntry(mfFileName);
                    if (signature == null || signatureFile == null || manifest == null) {
                        throw MessageFormatter.n("JarProfile", "Unable to find the signature file, digital signature or manifest file in the profile archive.", new object[0]);
                    }
                    // The order matters: the .SF bytes are checked against the signature first,
                    // then the manifest against the .SF digest, then the profile's section and
                    // bytes. Each later check relies on data confirmed by the step before it.
                    if (!VerifySignatureFile(signatureFile, signature)) {
                        throw MessageFormatter.n("JarProfile", "Invalid signature digest for .SF file.", new object[0]);
                    }
                    if (!VerifyManifestDigest(manifest, signatureFile)) {
                        throw MessageFormatter.n("JarProfile", "Invalid signature digest for .MF file.", new object[0]);
                    }
                    profile = extractor.ReadEntry(name);
                    if (profile == null) {
                        throw MessageFormatter.n("JarProfile", "Unable to find the '{0}' profile in the profile archive.", new object[] { name });
                    }
                    if (!VerifyProfileDigest(name, profile, signatureFile, manifest)) {
                        throw MessageFormatter.n("JarProfile", "Invalid signature digest for '{0}' file.", new object[] { name });
                    }
                    // Reuses the manifest bytes already in hand, so a later GetManifestAttributes
                    // call need not reopen the archive.
                    if (manifestAttributes == null) {
                        manifestAttributes = ParseManifestAttributes(manifest);
                    }
                } else {
                    extractor.ExtractEntry(name);
                    profile = extractor.ReadEntry(name);
                }
                // This check covers the unverified branch, where ReadEntry returns null if the
                // name did not match any extracted entry.
                if (profile == null) {
                    throw MessageFormatter.n("JarProfile", "Unable to find the '{0}' profile in the profile archive.", new object[] { name });
                }
                return StringUtil.tU(profile, "utf-8");
            } finally {
                try {
                    extractor.Close();
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Acts only when OpenPackage actually downloaded a copy; errors from the removal are
        /// ignored.
        /// </summary>
        public void DeleteTempPackage() {
            if (downloadedPath != null) {
                try {
                    StringUtil.cP(downloadedPath);
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Collects main-section pairs and stops at the first pair whose name passes the "NAME"
        /// check, which ends the main section. Pairs with a repeated name go through Replace on the
        /// same key.
        /// </summary>
        private TypedHashtable<string, string> ParseManifestAttributes(byte[] manifest) {
            ManifestReader reader = new ManifestReader(manifest);
            TypedHashtable<string, string> attributes = new TypedHashtable<string, string>();
            while (reader.MoveNext()) {
                if (StringUtil.eq("NAME", reader.GetName())) {
                    break;
                }
                attributes.Replace(reader.GetName(), reader.GetValue());
            }
            return attributes;
        }

        /// <summary>
        /// Returns a new stream on each call. For http locations the first successful call
        /// downloads the archive into the temp folder and later calls reuse that file; any other
        /// string, including one Uri cannot parse, is opened as given.
        /// </summary>
        private BinaryValue OpenPackage() {
            string path = location;
            if (StringUtil.IsEmpty(path)) {
                throw MessageFormatter.n("JarProfile", "Unable to open profile package, the 'Location' property is required.", new object[0]);
            }
            bool isHttp = false;
            // new Uri throws on relative paths and malformed strings; isHttp then stays false and
            // the location is treated as a plain path.
            try {
                Uri uri = new Uri(path);
                isHttp = StringUtil.f(uri.Scheme, "http", true);
            } catch (Exception) {
            }
            if (isHttp) {
                if (StringUtil.IsEmpty(downloadedPath)) {
                    // The second check under the lock makes concurrent first calls download only
                    // once; the rest wait and then reuse downloadedPath.
                    lock (this) {
                        if (StringUtil.IsEmpty(downloadedPath)) {
                            TempNameGenerator nameGenerator = new TempNameGenerator();
                            nameGenerator.H(location);
                            string tempPath = StringUtil.i(Path.GetTempPath(), nameGenerator.w());
                            if (StringUtil.B(tempPath)) {
                                StringUtil.cP(tempPath);
                            }
                            BinaryValue input = null;
                            FileSink output = null;
                            try {
                                input = (BinaryValue)new StreamOpener().yr(path, "r", false);
                                output = new FileSink(tempPath, true);
                                // Copies in 10240-byte chunks and stops when a read returns zero
                                // or less.
                                byte[] chunk = new byte[10240];
                                int read;
                                while ((read = input.Wb(chunk, 0, 10240)) > 0) {
                                    output.Wy(chunk, 0, read);
                                }
                                // Assigned only after the whole copy finishes, so a failed
                                // download never leaves a partial path for later calls to reuse.
                                downloadedPath = tempPath;
                            } catch (Exception) {
                                try {
                                    StringUtil.cP(tempPath);
                                } catch (Exception) {
                                }
                                throw;
                            } finally {
                                if (input != null) {
                                    try {
                                        input.Aj();
                                    } catch (Exception) {
                                    }
                                }
                                if (output != null) {
                                    try {
                                        output.Aj();
                                    } catch (Exception) {
                                    }
                                }
                            }
                        }
                    }
                }
                // From here on the downloaded copy is opened in place of the remote location.
                path = downloadedPath;
            }
            return (BinaryValue)new UriStreamOpener(null).yr(path, "r", false);
        }

        /// <summary>
        /// With no .SF bytes, the value returned by Transform is the result. With both arrays,
        /// Transform is called and the result is read from GetResult instead.
        /// </summary>
        private string GetThumbprint(byte[] signatureFile, byte[] signature) {
            TripleDesCipher cipher = new TripleDesCipher();
            if (signatureFile == null) {
                return cipher.Transform("SignerCertsThumbprint=" + StringUtil.oj(signature));
            }
            cipher.Transform("VerifyMessageSignature=" + StringUtil.oj(signatureFile) + "," + StringUtil.oj(signature));
            return cipher.GetResult();
        }

        /// <summary>
        /// A non-empty cipher result counts as a passing signature over the .SF bytes; an empty or
        /// null result fails it.
        /// </summary>
        private bool VerifySignatureFile(byte[] signatureFile, byte[] signature) {
            TripleDesCipher cipher = new TripleDesCipher();
            cipher.Transform("VerifyMessageSignature=" + StringUtil.oj(signatureFile) + "," + StringUtil.oj(signature));
            return !StringUtil.IsEmpty(cipher.GetResult());
        }

        /// <summary>
        /// Uses the first .SF pair whose name passes the "-DIGEST-MANIFEST" check. The full
        /// attribute name becomes the algorithm text for CheckDigest, and the digest is compared
        /// against the whole manifest byte array.
        /// </summary>
        private bool VerifyManifestDigest(byte[] manifest, byte[] signatureFile) {
            string algorithm = null;
            string digestText = null;
            ManifestReader reader = new ManifestReader(signatureFile);
            while (reader.MoveNext()) {
                if (StringUtil.R(reader.GetName(), "-DIGEST-MANIFEST", true)) {
                    algorithm = reader.GetName();
                    digestText = reader.GetValue();
                    break;
                }
            }
            if (StringUtil.IsEmpty(algorithm) || StringUtil.IsEmpty(digestText)) {
                throw MessageFormatter.n("JarProfile", "Unable to find the 'DIGEST-MANIFEST' attribute in .SF file.", new object[0]);
            }
            DigestEntry entry = new DigestEntry();
            entry.Algorithm = algorithm;
            // The digest text from the .SF file is turned into bytes through StringUtil.ok before
            // the comparison.
            entry.Digest = StringUtil.ok(digestText);
            return CheckDigest(entry, manifest);
        }

        /// <summary>
        /// GetManifestDigest first confirms the profile's manifest section against the .SF file and
        /// then returns the manifest's digest entry for the profile. That digest is then checked
        /// against the profile bytes.
        /// </summary>
        private bool VerifyProfileDigest(string name, byte[] profile, byte[] signatureFile, byte[] manifest) {
            DigestEntry entry = GetManifestDigest(name, manifest, signatureFile);
            if (entry == null || entry.Algorithm == null || entry.Digest == null) {
                throw MessageFormatter.n("JarProfile", "Unable find the '{0}' digest in the .MF file", new string[] { name });
            }
            return CheckDigest(entry, profile);
        }

        /// <summary>
        /// The algorithm text picks CipherWrapper mode 0 or 2 through the "SHA1" and "SHA-256"
        /// checks, and any other text throws. The whole data array is hashed and compared byte for
        /// byte with the stored digest.
        /// </summary>
        private bool CheckDigest(DigestEntry entry, byte[] data) {
            CipherWrapper hash = new CipherWrapper();
            if (StringUtil.f(entry.Algorithm, "SHA1", true)) {
                hash.SetMode(0);
            } else if (StringUtil.f(entry.Algorithm, "SHA-256", true)) {
                hash.SetMode(2);
            } else {
                throw MessageFormatter.n("JarProfile", "Unsupported the algorithm '{0}'.", new string[] { entry.Algorithm });
            }
            hash.ProcessRange(data, 0, data.Length);
            hash.SetPadding(false);
            hash.Finish();
            byte[] computed = hash.GetOutput();
            return BytesEqual(entry.Digest, computed);
        }

        /// <summary>
        /// Cuts the profile's section out of the manifest and hashes it with the algorithm the .SF
        /// file lists for that name; a mismatch throws rather than returning false. Only after that
        /// check is the manifest's own digest entry for the profile returned.
        /// </summary>
        private DigestEntry GetManifestDigest(string name, byte[] manifest, byte[] signatureFile) {
            byte[] section = ExtractSection(manifest, name);
            if (section == null) {
                throw MessageFormatter.n("JarProfile", "Unable find the '{0}' digest in the .MF file", new string[] { name });
            }
            DigestEntry sectionDigest = FindSignatureFileDigest(name, signatureFile);
            if (sectionDigest == null || sectionDigest.Algorithm == null || sectionDigest.Digest == null) {
                throw MessageFormatter.n("JarProfile", "Unable find the '{0}' digest in the .SF file.", new string[] { name });
            }
            if (!CheckDigest(sectionDigest, section)) {
                throw MessageFormatter.n("JarProfile", "Invalid signature file digest.", new object[0]);
            }
            return FindManifestDigest(name, manifest);
        }

        /// <summary>
        /// Finds the first pair whose value matches name, such as the value of a Name line, and
        /// reads the pair right after it as algorithm and digest. The digest attribute must
        /// therefore directly follow the name, and a match on the last pair returns null.
        /// </summary>
        private DigestEntry FindSignatureFileDigest(string name, byte[] signatureFile) {
            ManifestReader reader = new ManifestReader(signatureFile);
            while (reader.MoveNext()) {
                if (StringUtil.eq(reader.GetValue(), name)) {
                    if (reader.MoveNext()) {
                        DigestEntry entry = new DigestEntry();
                        entry.Algorithm = reader.GetName();
                        entry.Digest = StringUtil.ok(reader.GetValue());
                        return entry;
                    }
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Does the same lookup as FindSignatureFileDigest, run over the manifest bytes instead of
        /// the .SF bytes.
        /// </summary>
        private DigestEntry FindManifestDigest(string name, byte[] manifest) {
            ManifestReader reader = new ManifestReader(manifest);
            while (reader.MoveNext()) {
                if (StringUtil.eq(reader.GetValue(), name)) {
                    if (reader.MoveNext()) {
                        DigestEntry entry = new DigestEntry();
                        entry.Algorithm = reader.GetName();
                        entry.Digest = StringUtil.ok(reader.GetValue());
                        return entry;
                    }
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first case-insensitive occurrence of name, widens it back to the start of its
        /// line and forward through the section's closing blank line. For "Name:
        /// a.rsd\r\nSHA1-Digest: x\r\n\r\n" the slice runs from 'N' through the final CRLF. No
        /// match, or a section line with no line break, gives null.
        /// </summary>
        private byte[] ExtractSection(byte[] manifest, string name) {
            int index = IndexOfIgnoreCase(manifest, StringUtil.tY(name, "utf-8"));
            if (index <= -1) {
                return null;
            }
            int start = FindLineStart(manifest, index);
            int end = FindSectionEnd(manifest, index);
            if (end <= -1) {
                return null;
            }
            // Both ends are inclusive, so the length is end + 1 - start.
            byte[] section = new byte[end + 1 - start];
            Clock.j(manifest, start, section, 0, section.Length);
            return section;
        }

        /// <summary>
        /// Scans backwards from index to just past the nearest CR or LF, or returns 0 when the line
        /// is the first in the data; a CR or LF at index itself gives index + 1.
        /// </summary>
        private static int FindLineStart(byte[] data, int index) {
            for (int i = index; i > -1; i--) {
                byte current = data[i];
                if (current == 13 || current == 10) {
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Walks line ends forward until the line after one begins with CR or LF, that is a blank
        /// line, which is then included, or until the data runs out. Returns -1 when the walk
        /// reaches a line with no terminator.
        /// </summary>
        private static int FindSectionEnd(byte[] data, int index) {
            int end = FindLineEnd(data, index);
            while (end != -1) {
                if (end + 1 >= data.Length) {
                    break;
                }
                byte next = data[end + 1];
                end = FindLineEnd(data, end + 1);
                if (next == 13 || next == 10) {
                    break;
                }
            }
            return end;
        }

        /// <summary>
        /// Returns the index of the line's last terminator byte: the LF, the LF of a CRLF pair, or
        /// a lone CR. Returns -1 if the data ends first.
        /// </summary>
        private static int FindLineEnd(byte[] data, int index) {
            for (int i = index; i < data.Length; i++) {
                byte current = data[i];
                if (current == 10) {
                    return i;
                }
                if (current == 13) {
                    if (i + 1 < data.Length && data[i + 1] == 10) {
                        return i + 1;
                    }
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses ASCII-only case folding: a letter in the data matches its pattern byte in either
        /// case, so "name" finds "NAME". An empty pattern matches at 0, and the search stops once
        /// the remaining bytes are shorter than the pattern.
        /// </summary>
        private static int IndexOfIgnoreCase(byte[] data, byte[] pattern) {
            if (data == null || pattern == null) {
                return -1;
            }
            if (data.Length < pattern.Length) {
                return -1;
            }
            for (int start = 0; start < data.Length; start++) {
                int i;
                for (i = 0; i < pattern.Length; i++) {
                    if (start + i >= data.Length) {
                        return -1;
                    }
                    byte current = data[start + i];
                    if (current == pattern[i]) {
                        continue;
                    }
                    // A lowercase data byte is compared to the pattern byte 32 lower, and an
                    // uppercase one to the byte 32 higher; all other bytes must match exactly.
                    if (current >= 97 && current <= 122) {
                        if (current - 32 == pattern[i]) {
                            continue;
                        }
                    } else if (current >= 65 && current <= 90) {
                        if (current + 32 == pattern[i]) {
                            continue;
                        }
                    }
                    break;
                }
                if (i == pattern.Length) {
                    return start;
                }
            }
            return -1;
        }

        /// <summary>
        /// Two nulls count as equal; otherwise the lengths and every byte must agree.
        /// </summary>
        private static bool BytesEqual(byte[] first, byte[] second) {
            if (first == null && second == null) {
                return true;
            }
            if (first == null || second == null) {
                return false;
            }
            if (first.Length != second.Length) {
                return false;
            }
            for (int i = 0; i < first.Length; i++) {
                if (first[i] != second[i]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Loads archive entries into memory. JarManifestWriter receives this object as both
        /// constructor arguments and reports extraction through the OnEntry and OnExtractError
        /// callbacks, which fill entryData. Call Open, then ScanEntries, then ExtractEntry before
        /// ReadEntry.
        /// </summary>
        internal sealed class ProfileExtractor : ArchiveSource, IRawWriter {
            private ItemList<string> profileFiles;
            private string sfFileName;
            private string rsaFileName;
            private string mfFileName;
            /// <summary>
            /// Extracted bytes keyed by upper-cased entry name. ReadEntry upper-cases its argument
            /// the same way, so lookups ignore case.
            /// </summary>
            private TypedHashtable<string, byte[]> entryData;
            private ByteBuffer currentBuffer;
            private string currentEntry;
            /// <summary>
            /// Holds the first failure seen during extraction. It is never cleared, so once set,
            /// every later ExtractEntry call on this extractor throws.
            /// </summary>
            private Exception extractError;
            private BinaryValue stream;
            private JarManifestWriter archive;

            public ProfileExtractor() {
                this.entryData = new TypedHashtable<string, byte[]>();
            }

            /// <summary>
            /// Only the first call binds an archive and stream; later calls leave the existing ones
            /// in place.
            /// </summary>
            public void Open(BinaryValue input) {
                if (this.archive == null) {
                    this.archive = new JarManifestWriter(this, this);
                    this.archive.wh(input);
                    this.stream = input;
                }
            }

            public void Close() {
                if (this.archive != null) {
                    this.archive.v();
                }
                if (this.stream != null) {
                    this.stream.Aj();
                }
            }

            /// <summary>
            /// Runs once per extractor. Root-level entries that pass the ".rsd" check become
            /// profile files, and META-INF names are sorted into .sf, signature (.rsa or .dsa) and
            /// .mf. When several names fall into the same kind, the last one listed wins.
            /// </summary>
            public void ScanEntries() {
                if (profileFiles != null) {
                    return;
                }
                profileFiles = new ItemList<string>();
                this.archive.ReadManifestText();
                RowValues entries = this.archive.S();
                for (int i = 0; i < entries.v(); i++) {
                    ArchiveEntry entry = (ArchiveEntry)entries.S(i);
                    string entryName = entry.a();
                    string directory = StringUtil.cg(entryName);
                    if (StringUtil.IsEmpty(directory) || StringUtil.eq("\\", directory) || StringUtil.eq("/", directory)) {
                        if (StringUtil.R(entryName, ".rsd", true)) {
                            profileFiles.Add(entry.a());
                        }
                    } else if (StringUtil.eq("META-INF", directory)) {
                        if (StringUtil.R(entryName, ".sf", true)) {
                            sfFileName = entry.a();
                        } else if (StringUtil.R(entryName, ".rsa", true)) {
                            this.rsaFileName = entry.a();
                        } else if (StringUtil.R(entryName, ".dsa", true)) {
                            this.rsaFileName = entry.a();
                        } else if (StringUtil.R(entryName, ".mf", true)) {
                            mfFileName = entry.a();
                        }
                    }
                }
            }

            /// <summary>
            /// Extracts the named entries into entryData and throws if any callback recorded an
            /// error. An empty argument does nothing.
            /// </summary>
            public void ExtractEntry(string names) {
                if (!StringUtil.IsEmpty(names)) {
                    ((ArchiveOptions)this.archive).R(true);
                    this.archive.k(false);
                    this.archive.J(names);
                    if (extractError != null) {
                        throw MessageFormatter.J("JarProfile", "Unable to extract the files", extractError, new object[0]);
                    }
                }
            }

            public ItemList<string> GetSignedFileNames() {
                return profileFiles;
            }

            public string GetRsaFileName() {
                return this.rsaFileName;
            }

            public string GetSfFileName() {
                return sfFileName;
            }

            public string GetMfFileName() {
                return mfFileName;
            }

            /// <summary>
            /// Returns null for an empty name or for an entry that was not extracted.
            /// </summary>
            public byte[] ReadEntry(string name) {
                if (!StringUtil.IsEmpty(name)) {
                    string key = name.ToUpper();
                    if (this.entryData.ContainsKey(key)) {
                        return this.entryData.Get(key);
                    }
                }
                return null;
            }

            /// <summary>
            /// Records the entry name and hands the chunk to the buffer created by OnEntryStarted.
            /// A failure is stored rather than thrown so that ExtractEntry can report it
            /// afterwards.
            /// </summary>
            public void OnEntryData(byte[] data, string fileName, long position, int length) {
                this.currentEntry = fileName;
                try {
                    currentBuffer.p(data);
                } catch (Exception ex) {
                    extractError = ex;
                }
            }

            /// <summary>
            /// Keeps only the first error; its message carries the file name, code and text.
            /// </summary>
            public void OnExtractError(string message, int code, int detail, string fileName, bool[] cancel) {
                if (extractError == null) {
                    string format = "Unable to extract '{0}' file. Error[{1}]: {2}.";
                    extractError = new Exception(StringUtil.th(format, new string[] { fileName, code.ToString(), message }));
                }
            }

            public void OnFilesPrepared(string[] files, bool[] cancel) {
            }

            /// <summary>
            /// Each entry starts with a new buffer and no name, so an entry that sends no data is
            /// skipped by OnEntryCompleted.
            /// </summary>
            public void OnEntryStarted(int index, bool[] cancel) {
                this.currentEntry = null;
                currentBuffer = new ByteBuffer();
            }

            /// <summary>
            /// Stores the buffer contents under the upper-cased entry name, replacing any earlier
            /// value for that key, then clears the per-entry state.
            /// </summary>
            public void OnEntryCompleted(int index) {
                if (!StringUtil.IsEmpty(this.currentEntry)) {
                    this.entryData.Replace(this.currentEntry.ToUpper(), currentBuffer.u());
                }
                this.currentEntry = null;
                currentBuffer = null;
            }
        }

        /// <summary>
        /// Splits manifest-style bytes into name/value pairs. MoveNext reads a token up to a colon
        /// as the name and the following token as the value; lines starting with a space continue
        /// the previous token, and blank lines produce no token.
        /// </summary>
        internal sealed class ManifestReader {
            private byte[] data;
            private int position;
            private string name;
            private string value;
            private ByteBuffer buffer;

            public ManifestReader(byte[] data) {
                this.data = data;
                position = 0;
                buffer = new ByteBuffer();
            }

            public string GetName() {
                return this.name;
            }

            public string GetValue() {
                return value;
            }

            public bool MoveNext() {
                this.name = ReadToken();
                if (this.name == null) {
                    return false;
                }
                // If the name was the last token in the data, this returns null and GetValue
                // reports null.
                value = ReadToken();
                return true;
            }

            /// <summary>
            /// A token ends after a colon, which is consumed, or at the first non-space byte that
            /// begins a new line. CR and LF are never kept, and a line starting with a space
            /// continues the token with that space dropped. For "Name: a.rsd\r\nSHA1-Digest: x" the
            /// reads give "Name", then a value ending in "a.rsd", then "SHA1-Digest".
            /// </summary>
            private string ReadToken() {
                if (position >= data.Length) {
                    return null;
                }
                int end = -1;
                bool afterLineBreak = false;
                buffer.x();
                for (int i = position; i < data.Length; i++) {
                    byte current = data[i];
                    if (current == 32 && buffer.Y() == 0) {
                        continue;
                    }
                    if (current == 58) {
                        end = i + 1;
                        break;
                    }
                    if (current == 13 || current == 10) {
                        afterLineBreak = true;
                    } else {
                        if (afterLineBreak) {
                            if (current == 32) {
                                afterLineBreak = false;
                                continue;
                            }
                            end = i;
                            break;
                        }
                        buffer.Y(current);
                    }
                }
                if (end == -1) {
                    end = data.Length;
                }
                // The next read starts at the byte that ended this token, either just past the
                // colon or at the start of the new line.
                position = end;
                return StringUtil.tU(buffer.u(), "utf-8");
            }
        }

        /// <summary>
        /// Pairs the attribute name that CheckDigest uses to choose the hash with the digest bytes
        /// the hash must equal.
        /// </summary>
        internal sealed class DigestEntry {
            public string Algorithm;
            public byte[] Digest;
        }
    }
}
