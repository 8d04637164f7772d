// Stand-in for the TVAN provider's storage: the inbox queue and outbox folders (see Program.cs).
using System.Xml.Linq;

namespace TVANServer
{
    /// <summary>
    /// A declaration waiting in the inbox: the file and the key=value lines of "<file>.info".
    /// </summary>
    public class Declaration
    {
        public string Mst;
        public string FilePath;
        public Dictionary<string, string> Info = new Dictionary<string, string>();

        public string this[string key]
        {
            get { string v; return Info.TryGetValue(key, out v) ? v : ""; }
        }

        public string Reference
        {
            get { return this["reference"].Length > 0 ? this["reference"] : Path.GetFileNameWithoutExtension(FilePath); }
        }

        public static Declaration Load(string mst, string path)
        {
            Declaration d = new Declaration { Mst = mst, FilePath = path };
            if (File.Exists(path + ".info"))
                foreach (string line in File.ReadAllLines(path + ".info"))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) d.Info[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
            if (!d.Info.ContainsKey("name")) d.Info["name"] = Path.GetFileNameWithoutExtension(path);
            if (!d.Info.ContainsKey("sendType")) d.Info["sendType"] = "G1";
            return d;
        }
    }

    /// <summary>
    /// inbox/&lt;MST&gt;/ holds the queue; a confirmed declaration moves to inbox/&lt;MST&gt;/delivered/,
    /// a refused one to inbox/&lt;MST&gt;/refused/. Returns go to outbox/&lt;MST&gt;/&lt;messageId&gt;.*.
    /// </summary>
    public class Store
    {
        private readonly string inbox;
        private readonly string outbox;
        private readonly object gate = new object();
        private readonly Dictionary<string, Declaration> handedOut = new Dictionary<string, Declaration>();
        private readonly Dictionary<string, string> returned = new Dictionary<string, string>();

        public Store(string inbox, string outbox)
        {
            this.inbox = inbox;
            this.outbox = outbox;
            Directory.CreateDirectory(inbox);
            Directory.CreateDirectory(outbox);
        }

        /// <summary>
        /// The TVAN account of a tax code: the password in &lt;inbox&gt;/&lt;MST&gt;/account when there is
        /// one, else any password that is not empty.
        /// </summary>
        public bool AccountValid(string mst, string pass)
        {
            string file = Path.Combine(inbox, mst, "account");
            return !string.IsNullOrEmpty(pass) && (!File.Exists(file) || File.ReadAllText(file).Trim() == pass);
        }

        private static readonly string[] Extensions = { ".pdf", ".xlsx", ".docx", ".xml" };

        private IEnumerable<Declaration> List(string mst, string sub)
        {
            string dir = Path.Combine(inbox, mst, sub);
            if (!Directory.Exists(dir)) return Enumerable.Empty<Declaration>();
            return Directory.GetFiles(dir).Where(f => Extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal).Select(f => Declaration.Load(mst, f));
        }

        public Declaration Next(string mst)
        {
            lock (gate) return List(mst, "").FirstOrDefault();
        }

        public string HandOut(Declaration d)
        {
            string messageId = Guid.NewGuid().ToString();
            lock (gate) handedOut[messageId] = d;
            return messageId;
        }

        /// <summary>
        /// Takes the declaration sent under messageId off the queue.
        /// </summary>
        public bool ConfirmGot(string messageId)
        {
            lock (gate)
            {
                Declaration d;
                if (messageId == null || !handedOut.Remove(messageId, out d) || !File.Exists(d.FilePath))
                    return false;
                Move(d, "delivered");
                return true;
            }
        }

        /// <summary>
        /// Moves the queued or delivered declarations with these references to refused/; returns
        /// the references not found.
        /// </summary>
        public List<string> Refuse(string mst, string[] refs)
        {
            lock (gate)
            {
                List<Declaration> all = List(mst, "").Concat(List(mst, "delivered")).ToList();
                List<string> notFound = new List<string>();
                foreach (string r in refs)
                {
                    Declaration d = all.FirstOrDefault(x => x.Reference == r && File.Exists(x.FilePath));
                    if (d == null) notFound.Add(r);
                    else Move(d, "refused");
                }
                return notFound;
            }
        }

        public void SaveReturn(string mst, string messageId, XElement envelope, byte[] content, string fileType)
        {
            if (mst.Length == 0 || mst.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || mst.Trim('.').Length == 0
                || messageId.Length == 0 || messageId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || messageId.Trim('.').Length == 0)
                throw new InvalidDataException("mã số thuế hoặc messageId không hợp lệ");
            string ext = fileType == "0" ? ".pdf" : fileType == "1" ? ".xlsx" : fileType == "2" ? ".docx" : fileType == "3" ? ".xml" : ".bin";
            string dir = Path.Combine(outbox, mst);
            lock (gate)
            {
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, messageId + ext), content);
                envelope.Save(Path.Combine(dir, messageId + ".envelope.xml"));
                returned[messageId] = dir;
            }
        }

        /// <summary>
        /// Confirms a return stored by SaveReturn: writes &lt;messageId&gt;.confirmed beside it.
        /// </summary>
        public bool ConfirmReturn(string messageId)
        {
            lock (gate)
            {
                string dir;
                if (messageId == null || !returned.Remove(messageId, out dir))
                    return false;
                File.WriteAllText(Path.Combine(dir, messageId + ".confirmed"), DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
                return true;
            }
        }

        private void Move(Declaration d, string sub)
        {
            string dir = Path.Combine(inbox, d.Mst, sub);
            Directory.CreateDirectory(dir);
            string target = Path.Combine(dir, Path.GetFileName(d.FilePath));
            File.Move(d.FilePath, target, true);
            if (File.Exists(d.FilePath + ".info"))
                File.Move(d.FilePath + ".info", target + ".info", true);
        }
    }
}
