/*
 * Replays a feed stored in a file. Replay opens baseUrl+suffix through the file.service service
 * and passes each chunk it reads through Utf8Encoder.I into a new MTV parser. Read failures and
 * parser-reported problems both surface as DetailedException. Lookup always throws
 * info_not_available.
 */
namespace SqlFunctions {
    using System.IO;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class FileFeedReader : IColumnMapper {
        /// <summary>
        /// suffix is appended to baseUrl on the next Replay.
        /// </summary>
        public void Register(string a) {
            this.suffix=a;
        }
        public void Replay(RequestContext a, bool b) {
            string c=this.baseUrl+this.suffix;
            StreamWrapper d=null;
            byte[] f;
            int g;
            string l;
            IFileSystem m;
            string n;
            IOException o;
            bool p;
            try {
                f=new byte[2048];
                g=0;
                l=c;
                m=(IFileSystem)a.CreateService("file.service");
                d=(StreamWrapper)m.OpenRead(l,"r",false);
                // A fresh MTV is made on each Replay, so no parser state carries over between
                // calls.
                this.parser=new MTV(a);
                while ((g=d.Read(f))!=-1) {
                    n=Utf8Encoder.I(f,0,g);
                    this.parser.x(n);
                }
                // Once reading ends, a non-null U() from the parser is raised as a
                // DetailedException built from U() and D().
                p= !(this.parser.U()!=null);
                if (!p) {
                    throw new DetailedException(this.parser.U(),this.parser.D());
                }
            }
            catch (IOException s) {
                o=s;
                // Read failures are reported with the full path c.
                throw new DetailedException("mirorel:call","The feed file "+c+" could not be read because of the following error. "+ExceptionFormatter.L(o));
            }
            finally {
                try {
                    p=d==null;
                    if (!p) {
                        d.Close();
                    }
                }
                catch (IOException t) {
                    o=t;
                }
            }
        }
        public EntityDefinition Lookup(RequestContext a) {
            throw new DetailedException("info_not_available","Info is not available for file calls.");
        }
        private string suffix="";
        private MTV parser=null;
        private string baseUrl="";
        public FileFeedReader(string a) {
            baseUrl=a;
        }
        public FileFeedReader(string a, bool b) {
            baseUrl=a;
        }
    }
}
