/*
 * Compresses one source, either the file named by fileName or a stream set through SetInputStream
 * or SetInputData, into ArchivePath or an output stream. A compress method of 1 runs CompressLzw,
 * while the default 0 runs the gzip path, which wraps the output in a GzipOutputStream carrying
 * fileComment, compressedName and a modification time. The gzip path holds Phase at 2 while it
 * runs and resets it to 1 on every exit. Several setters throw code 125 under a GetError() or
 * Phase check, and GetMaxCount restores every setting to its default.
 */
using System;
using System.IO;

namespace SqlFunctions {
    internal sealed class ProcessorEngine:ArchiveProcessor,hBz {
        private bool useStreamSize = false;
        private GzipInputStream gzipInput = null;
        protected internal string TargetDirectory = "";
        private int compressMethod = 0;
        private StreamWrapper2 inputStream = null;
        private byte[] cachedData = null;
        private byte[] inputData = SynchronizedComponent.EmptyBytes;
        private bool suggestCompressedName = false;
        private string fileComment = "";
        private string compressedName = "";
        private string fileName = "";
        private long position = 0L;

        /// <summary>
        /// handler is kept only when it is a ProcessorBase; as Handler it later becomes the LZW
        /// callback.
        /// </summary>
        public ProcessorEngine(object handler,object owner):base(owner) {
            bool notProcessor = !(handler is ProcessorBase);
            if (!notProcessor) {
                base.Handler = (ProcessorBase) handler;
            }
        }

        /// <summary>
        /// Forwards data and count to WriteBuffer along with ArchivePath and the running
        /// BytesWritten.
        /// </summary>
        public void WriteChunk(byte[] data,int offset,int count) {
            WriteBuffer(data,count,ArchivePath,BytesWritten);
        }

        /// <summary>
        /// Sets the name written into the gzip header; when it is left empty, Compress fills it
        /// from GetSuggestedName.
        /// </summary>
        public void GetLength(string name) {
            bool idle = !GetError();
            if (!idle) {
                ThrowCodedError(125,"Component is busy.");
            }
            compressedName = base.ToRelativeEntryName(name);
        }

        public string GetCharsetMode() {
            string name = fileName;
            return name;
        }

        /// <summary>
        /// Sets the source file name, and is refused while Phase is 2, the value the gzip path
        /// holds while it runs.
        /// </summary>
        public new void ToRelativeEntryName(string name) {
            bool idle = !(Phase == 2);
            if (!idle) {
                ThrowCodedError(125,"Component is busy.");
            }
            fileName = SetThreadCulture(name);
        }

        /// <summary>
        /// Answers FileDecompressedSize: the gzip trailer's stored size when useStreamSize is set.
        /// Otherwise it returns PathHelper's N() for fileName, or -1 when c() is false.
        /// </summary>
        public long IsWindowsPlatform() {
            PathHelper file;
            long size;
            bool fromFile = !useStreamSize;
            if (!fromFile) {
                size = gzipInput.GetStoredSize();
            } else {
                file = new PathHelper(GetCharsetMode());
                bool missing = !file.c();
                if (!missing) {
                    size = file.N();
                } else {
                    size = - 1L;
                }
            }
            return size;
        }

        /// <summary>
        /// Only 0 and 1 are accepted; any other value is ignored and the previous method stays.
        /// </summary>
        public void SetCompressMethod(int method) {
            bool invalid = method != 0 && !(method == 1);
            if (!invalid) {
                compressMethod = method;
            }
        }

        /// <summary>
        /// The array is kept in inputData and also wrapped as the input stream, replacing any
        /// stream set earlier.
        /// </summary>
        public void SetInputData(byte[] data) {
            StreamWrapper2 stream;
            bool idle = !GetError();
            if (!idle) {
                ThrowCodedError(125,"Component is busy.");
            }
            GetSynchronizeEvents();
            stream = new ByteArrayStream(data);
            inputData = data;
            SetInputStream(stream);
        }

        /// <summary>
        /// Each recognised key has two branches. When config.Q() is true the current value comes
        /// back as a string; otherwise a new value is read from config and stored, and "" is
        /// returned. FileDecompressedSize can only be queried, so a set request for it falls
        /// through to the base class like any unknown key.
        /// </summary>
        protected internal override string ApplyConfig(ConfigReader config) {
            bool check = !config.c("writetoprogressevent");
            if (!check) {
                check = !config.Q();
                if (!check) {
                    return string.Concat(base.GetCharset());
                }
                SetStreamingMode(config.c());
            } else {
                check = !config.c("FileComment");
                if (!check) {
                    check = !config.Q();
                    if (!check) {
                        return fileComment;
                    }
                    fileComment = config.L();
                } else {
                    check = !config.c("FileDecompressedSize") || !config.Q();
                    if (!check) {
                        return string.Concat(this.IsWindowsPlatform());
                    }
                    check = !config.c("SuggestCompressedName");
                    if (!check) {
                        check = !config.Q();
                        if (!check) {
                            return string.Concat(suggestCompressedName);
                        }
                        suggestCompressedName = config.c();
                    } else {
                        return base.ApplyConfig(config);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Drops cachedData and closes any open gzipInput, wrapping an IOException in TlsException.
        /// The finally block clears the field even when closing fails.
        /// </summary>
        public override void SetArchivePath(string path) {
            base.SetArchivePath(path);
            cachedData = null;
            bool none = gzipInput == null;
            if (!none) {
                try {
                    try {
                        gzipInput.CloseStream();
                    } catch (IOException ex) {
                        throw new TlsException(ex);
                    }
                } finally {
                    gzipInput = null;
                }
            }
        }

        /// <summary>
        /// A separator is added unless the argument is empty or already ends in / or \: "out" gains
        /// DirectorySeparator, while "out/" stays as it is.
        /// </summary>
        public void EnsureDirectory(string directory) {
            this.TargetDirectory = SetThreadCulture(directory);
            bool done = directory.Equals("") || EndsWithSeparator(directory);
            if (!done) {
                this.TargetDirectory = string.Concat(this.TargetDirectory,ArchiveProcessor.DirectorySeparator);
            }
        }

        protected internal bool EndsWithSeparator(string path) {
            char last;
            bool result;
            bool nonEmpty = !(path.Length == 0);
            if (!nonEmpty) {
                result = false;
            } else {
                last = path[path.Length - 1];
                result = last == '/' || last == '\\';
            }
            return result;
        }

        public void SetInputStream(StreamWrapper2 stream) {
            inputStream = stream;
        }

        public void SetOutputStream(StreamWrapper2 stream) {
            Output2 = stream;
        }

        public void Compress() {
            StreamWrapper2 output;
            GzipOutputStream gzip;
            StreamWrapper2 input;
            string archiveFull, sourceFull;
            bool[] cancel;
            byte[] buffer;
            int read;
            // Method 1 goes straight to CompressLzw, without the busy check, Phase change or
            // self-compression guard of the gzip path.
            bool check = !(compressMethod == 1);
            if (!check) {
                CompressLzw();
            } else {
                check = !GetError();
                if (!check) {
                    ThrowCodedError(125,"Component is busy.");
                }
                output = Output2;
                gzip = null;
                input = inputStream;
                try {
                    try {
                        // When IsNonWindowsMono() is false nothing is written, and the finally
                        // block still resets Phase.
                        check = this.IsNonWindowsMono();
                        if (!check) {
                            return;
                        }
                        // With a non-empty ArchivePath, code 112 is thrown when the archive's
                        // PathHelper.x() value equals the source's; for an input stream the source
                        // side is the empty string.
                        check = ArchivePath.Equals("");
                        if (!check) {
                            archiveFull = new PathHelper(ArchivePath).x();
                            if (input != null) {
                                sourceFull = "";
                            } else {
                                sourceFull = new PathHelper(fileName).x();
                            }
                            check = !archiveFull.Equals(sourceFull);
                            if (!check) {
                                ThrowCodedError(112,"File cannot be compressed to itself.");
                            }
                        }
                        // QueryOption fills a one-element array, and true there stops before any
                        // output is opened.
                        cancel = new bool[1];
                        QueryOption(0,cancel);
                        check = !cancel[0];
                        if (!check) {
                            return;
                        }
                        // TotalSize comes from PathHelper's N() for a file, or from the stream's
                        // RemainingLength, which falls back to 0 if it throws.
                        check = input != null;
                        if (!check) {
                            base.TotalSize = new PathHelper(fileName).N();
                        } else {
                            try {
                                base.TotalSize = input.RemainingLength();
                            } catch (Exception) {
                                base.TotalSize = 0L;
                            }
                        }
                        Phase = 2;
                        // Without a caller stream, output goes to a FileRecorder on ArchivePath;
                        // an empty ArchivePath leaves output null.
                        check = output != null;
                        if (!check) {
                            FileRecorder file;
                            if (!ArchivePath.Equals("")) {
                                file = new FileRecorder(ArchivePath);
                            } else {
                                file = null;
                            }
                            output = file;
                        }
                        // This engine is passed as the progress object only in streaming mode;
                        // otherwise the loop below reports each chunk itself.
                        ProcessorEngine progress;
                        if (!base.StreamingMode) {
                            progress = null;
                        } else {
                            progress = this;
                        }
                        gzip = new GzipOutputStream(output,TextEncoding,progress);
                        check = input != null;
                        if (!check) {
                            input = new FileContentStream(fileName);
                        }
                        // The suggested name is stored in compressedName, so later runs reuse it
                        // until GetLength or GetMaxCount changes it.
                        check = !compressedName.Equals("");
                        if (!check) {
                            compressedName = GetSuggestedName();
                        }
                        gzip.SetComment(fileComment);
                        gzip.SetFileName(compressedName);
                        // Tests the inputStream field rather than the local input, which may
                        // already have been replaced by a FileContentStream. Streams get their
                        // time from OnStart instead.
                        check = inputStream != null;
                        if (!check) {
                            gzip.SetModificationTime(new PathHelper(fileName).O());
                        }
                        gzip.WriteToTransform(CompressionLevel);
                        buffer = new byte[ArchiveProcessor.BufferSize];
                        // Reading stops at end of input or once Cancelled is set. BytesWritten
                        // counts uncompressed bytes, and outside streaming mode WriteBuffer is
                        // called with no data and the new count.
                        while ((read = input.ReadChunk(buffer,0,ArchiveProcessor.BufferSize)) > 0 && !base.Cancelled) {
                            BytesWritten = BytesWritten + read;
                            check = base.StreamingMode;
                            if (!check) {
                                WriteBuffer(null,0,ArchivePath,BytesWritten);
                            }
                            gzip.WriteChunk(buffer,0,read);
                            WaitIdle(0);
                        }
                        input.CloseStream();
                        gzip.CloseStream();
                        // A caller-supplied output stays open only when CloseStreamAfterCompress
                        // is false; a FileRecorder opened here is always closed.
                        bool keepOpen;
                        if (Output2 != null) {
                            keepOpen = !CloseStreamAfterCompress;
                        } else {
                            keepOpen = false;
                        }
                        check = keepOpen;
                        if (!check) {
                            output.CloseStream();
                        }
                        // After a cancel with DeleteOnAbort set, ArchivePath is passed to
                        // PathHelper.B() and Cancelled is cleared for the next run.
                        bool keepFile;
                        if (base.Cancelled) {
                            keepFile = !this.DeleteOnAbort;
                        } else {
                            keepFile = true;
                        }
                        check = keepFile;
                        if (!check) {
                            new PathHelper(ArchivePath).B();
                            base.Cancelled = false;
                        }
                        Phase = 1;
                        ReportPercent(0);
                        WaitIdle(0);
                    } catch (Exception ex) {
                        try {
                            check = input == null;
                            if (!check) {
                                input.CloseStream();
                            }
                            check = gzip == null;
                            if (!check) {
                                gzip.CloseStream();
                            }
                            check = output == null;
                            if (!check) {
                                output.CloseStream();
                            }
                            check = gzipInput == null;
                            if (!check) {
                                gzipInput.CloseStream();
                            }
                        } catch (Exception) {
                        }
                        ThrowError(ex);
                    }
                } finally {
                    Phase = 1;
                }
            }
        }

        /// <summary>
        /// Opens a FileRecorder on ArchivePath when no output stream is set, throwing code 112 on
        /// failure, and a FileContentStream on fileName when no input stream is set, throwing code
        /// 111. It then runs LzwCompressor with Handler as the callback and turns an IOException
        /// into code 150. The finally block closes both streams, including a caller-supplied
        /// output.
        /// </summary>
        private void CompressLzw() {
            StreamWrapper2 output = Output2;
            StreamWrapper2 input;
            bool check = !(output == null);
            if (!check) {
                try {
                    output = new FileRecorder(ArchivePath);
                } catch (IOException) {
                    throw new TlsException(112,"Unable to write to specified archive file.");
                }
            }
            input = inputStream;
            check = !(input == null);
            if (!check) {
                try {
                    input = new FileContentStream(fileName);
                } catch (IOException) {
                    throw new TlsException(111,"File " + fileName + " not found.");
                }
            }
            try {
                try {
                    try {
                        base.TotalSize = input.RemainingLength();
                    } catch (Exception) {
                        base.TotalSize = 0L;
                    }
                    LzwCompressor.Compress(input,output,base.Handler,base.TotalSize);
                } catch (IOException ex) {
                    throw new TlsException(150,ex.Message);
                }
            } finally {
                try {
                    check = output == null;
                    if (!check) {
                        output.CloseStream();
                    }
                    check = input == null;
                    if (!check) {
                        input.CloseStream();
                    }
                } catch (IOException) {
                }
            }
        }

        /// <summary>
        /// Going through SetArchivePath("") also closes and drops any open gzipInput.
        /// </summary>
        public void GetMaxCount() {
            SetArchivePath("");
            this.SetAlwaysOverwrite(false);
            SetStreamingMode(false);
            EnsureDirectory("");
            SetEncoding("");
            base.Cancelled = false;
            compressMethod = 0;
            inputStream = null;
            cachedData = null;
            inputData = SynchronizedComponent.EmptyBytes;
            fileComment = "";
            fileName = "";
            compressedName = "";
            this.position = 0L;
            useStreamSize = false;
        }

        /// <summary>
        /// fileName wins when set. Otherwise an ArchivePath longer than four characters that ends
        /// in .gz, in any case, goes to StringUtil.iL with its length minus three; anything else
        /// gets .zipped appended, so "a.gz" becomes "a.gz.zipped". The chosen name then passes
        /// through GetFileName.
        /// </summary>
        private string GetSuggestedName() {
            string name = ArchivePath + ".zipped";
            string lower,result;
            bool check = fileName.Equals("");
            if (!check) {
                name = fileName;
            } else {
                check = ArchivePath.Length <= 4;
                if (!check) {
                    lower = ArchivePath.ToLower();
                    check = !lower.EndsWith(".gz");
                    if (!check) {
                        name = StringUtil.iL(ArchivePath,0,ArchivePath.Length - 3);
                    }
                }
            }
            result = GetFileName(name);
            return result;
        }

        /// <summary>
        /// Closes any open gzipInput, wrapping a failure in TlsException; the field is cleared even
        /// then.
        /// </summary>
        protected internal override void ReleaseResources() {
            bool none = gzipInput == null;
            if (!none) {
                try {
                    try {
                        gzipInput.CloseStream();
                    } catch (Exception ex) {
                        throw new TlsException(ex);
                    }
                } finally {
                    gzipInput = null;
                }
            }
        }
    }
}
