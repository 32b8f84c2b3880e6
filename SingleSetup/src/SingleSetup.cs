/*
 * Unpacks an embedded zip into a folder under a work root, checks it, and runs the installer
 * executable inside it. Main reads the arguments, derives Root from the pinned hash, takes a named
 * mutex for Root, checks the embedded bytes against SinglePins699, and then calls
 * VerifyAndExtract. VerifyAndExtract extracts only when Root is new. It rehashes every member
 * while keeping each one open in Holds, and it refuses stray files or folders. Main then starts
 * the child with a reduced environment, writes JSON records of its launch and exit, and disposes
 * Holds on the way out.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Linq;

public static class SingleSetup699 {
 /// <summary>
 /// Set by Main before extraction, and still null if argument parsing fails, which the failure
 /// handler checks.
 /// </summary>
 static string Root;
 static JavaScriptSerializer Serializer = new JavaScriptSerializer { MaxJsonLength = 2000000 };
 /// <summary>
 /// Read handles with FileShare.Read, so verified files can't be opened for writing until Main's
 /// finally disposes them.
 /// </summary>
 static List<FileStream> Holds = new List<FileStream>();
 /// <summary>
 /// The message is a short reason code; Main's catch records it and returns 17.
 /// </summary>
 static void Need(bool b, string m) { if (!b) throw new InvalidDataException(m); }
 static string Hash(Stream s) { using (SHA256 h = SHA256.Create()) return BitConverter.ToString(h.ComputeHash(s)).Replace("-", "").ToLowerInvariant(); }
 static string Hash(string p) { using (FileStream s = File.OpenRead(p)) return Hash(s); }
 static string Safe(string p) {
  // Only drive-letter paths longer than a bare root like C:\ pass, and UNC paths are refused.
  Need(Path.IsPathRooted(p) && p.Length > 3 && p[1] == ':' && !p.StartsWith("\\\\"), "absolute_local_path");
  // Any path that GetFullPath would change, for example one with .. or doubled separators, is
  // rejected.
  Need(p == Path.GetFullPath(p), "canonical_path");
  // Segments ending in a dot or space, or containing a colon, are refused because Windows trims
  // such names or reads them as stream syntax.
  foreach (string s in p.Substring(3).Split(Path.DirectorySeparatorChar)) Need(s.Length > 0 && !s.EndsWith(".") && !s.EndsWith(" ") && !s.Contains(":"), "path_alias");
  // Checks the path and each existing ancestor for a reparse point until GetDirectoryName yields
  // null.
  for (string x = p; x != null; x = Path.GetDirectoryName(x.TrimEnd(Path.DirectorySeparatorChar))) if (File.Exists(x) || Directory.Exists(x)) Need((File.GetAttributes(x) & FileAttributes.ReparsePoint) == 0, "reparse");
  return p;
 }
 /// <summary>
 /// Names must be relative with forward slashes and have no empty, dot or dot-dot segments, so
 /// after the backslash swap they stay under package.
 /// </summary>
 static string Rel(string s) { Need(!string.IsNullOrEmpty(s) && !s.StartsWith("/") && !s.Contains(":") && !s.Contains("\\") && !s.Split('/').Any(x => x == "" || x == "." || x == ".." || x.EndsWith(".") || x.EndsWith(" ")), "package_path"); return s; }
 static string Quote(string s) {
  // Use one deterministic Windows ArgvQuote encoding, not UI metacharacters.
  Need(!s.Contains("\0") && !s.Contains("\n") && !s.Contains("\r"), "argument");
  var r = new System.Text.StringBuilder("\"");
  int backslashes = 0;
  foreach (char c in s) {
   if (c == '\\') backslashes++;
   else { r.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes); r.Append(c); backslashes = 0; }
  }
  // Trailing backslashes precede the closing quote, so dir\ becomes "dir\\".
  r.Append('\\', backslashes * 2);
  r.Append('"'); return r.ToString();
 }
 static void VerifyAndExtract(string package, byte[] bytes) {
  bool fresh = !Directory.Exists(Root);
  string record = Path.Combine(Root, "package.sha256");
  // An existing Root passes only if its record holds exactly the pinned hash, so a root without a
  // record is left untouched and refused.
  if (!fresh) Need(File.Exists(record) && File.ReadAllText(record, System.Text.Encoding.ASCII) == SinglePins699.Zip, "existing_partial_setup_preserved");
  using (var ms = new MemoryStream(bytes)) using (ZipArchive z = new ZipArchive(ms, ZipArchiveMode.Read)) {
   Need(z.Entries.Count == 70, "exact_member_count");
   // Keys are case-insensitive, so names differing only in case, which would collide on disk,
   // fail.
   var seen = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
   var dirs = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { package };
   long total = 0;
   foreach (ZipArchiveEntry e in z.Entries) {
    string rel = Rel(e.FullName), abs = Safe(Path.Combine(package, rel.Replace('/', '\\')));
    Need(!seen.ContainsKey(abs), "case_collision");
    // The upper 16 attribute bits carry Unix mode; only 0 or the regular-file type 0x8000 is
    // accepted.
    int type = (e.ExternalAttributes >> 16) & 0xF000; Need(type == 0 || type == 0x8000, "non_regular_archive_member");
    total += e.Length; Need(e.Length <= 20000000L && total <= 20000000L, "small_package_limit");
    // Hashes come from the archive itself, before anything touches disk.
    using (Stream input = e.Open()) seen[abs] = Hash(input);
    // Adds each parent up to package; package\a\b\f.txt adds package\a\b, package\a and package.
    for (string d = Path.GetDirectoryName(abs); d.StartsWith(package, StringComparison.OrdinalIgnoreCase); d = Path.GetDirectoryName(d)) { dirs.Add(d); if (d == package) break; }
   }
   if (fresh) {
    Directory.CreateDirectory(package);
    foreach (ZipArchiveEntry e in z.Entries) {
     string abs = Safe(Path.Combine(package, e.FullName.Replace('/', '\\')));
     Directory.CreateDirectory(Path.GetDirectoryName(abs));
     // CreateNew never overwrites an existing file.
     using (Stream input = e.Open()) using (FileStream output = new FileStream(abs, FileMode.CreateNew, FileAccess.Write, FileShare.None)) input.CopyTo(output);
    }
   }
   // This runs in both modes. Each file stays held open while its content is compared with the
   // archive hash.
   foreach(KeyValuePair<string,string> kv in seen){ Safe(kv.Key); FileStream hold=new FileStream(kv.Key,FileMode.Open,FileAccess.Read,FileShare.Read); Holds.Add(hold); Need(Hash(hold)==kv.Value,"immutable_package_changed"); }
   // Walks the tree. Besides archive members, only top-level bootstrap-failure-*.json files and a
   // top-level setup-cache folder, which is not descended, are tolerated.
   var stack = new Stack<string>(); stack.Push(package);
   while (stack.Count > 0) {
    string d = Safe(stack.Pop());
    foreach (string f in Directory.GetFiles(d)) { Safe(f); Need(seen.ContainsKey(f) || (d == package && Path.GetFileName(f).StartsWith("bootstrap-failure-") && Path.GetExtension(f) == ".json"), "unknown_package_file"); }
     foreach (string child in Directory.GetDirectories(d)) { Safe(child); if(d==package&&Path.GetFileName(child)=="setup-cache") continue; Need(dirs.Contains(child), "unknown_package_directory"); stack.Push(child); }
   }
  }
  // The record is written last, only after a fresh extraction has passed every check; a failure
  // before this leaves a root without a record, which the record check at the top then refuses.
  if (fresh) using (FileStream s = new FileStream(record, FileMode.CreateNew, FileAccess.Write)) { byte[] z=System.Text.Encoding.ASCII.GetBytes(SinglePins699.Zip); s.Write(z,0,z.Length); }
 }
 [STAThread] public static int Main(string[] args) {
  try {
   AppContext.SetSwitch("Switch.System.IO.UseLegacyPathHandling", false);
   AppContext.SetSwitch("Switch.System.IO.BlockLongPaths", false);
   var setupArgs = new List<string>(); string workRoot = null; bool extractOnly = false;
   for (int i = 0; i < args.Length; i++) {
    string a = args[i];
    // --work-root may appear once and needs a value; every other argument is forwarded.
    if (a == "--work-root") { Need(workRoot == null && i + 1 < args.Length, "work_root"); workRoot = Safe(args[++i]); }
    else if (a == "--extract-only") { Need(!extractOnly, "duplicate_extract"); extractOnly = true; }
    else setupArgs.Add(a);
   }
   Need(!extractOnly || setupArgs.Count == 0, "extract_only_args");
   if (workRoot == null) workRoot = Safe(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Privavia", "Setup"));
   // Each package gets its own folder named by the first 16 hex characters of its hash.
   Root = Safe(Path.Combine(workRoot, SinglePins699.Zip.Substring(0, 16)));
   string package = Safe(Path.Combine(Root, "package"));
   // Hashing the lower-cased Root means runs on the same folder in any letter case share one
   // session-local lock.
   string lockName = "Local\\PrivaviaSingle684-" + Hash(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Root.ToLowerInvariant())));
   using (Mutex owner = new Mutex(false, lockName)) {
    bool owned = false;
    // WaitOne(0) doesn't block, so a second instance returns 23 at once. An abandoned mutex is
    // treated as a failure.
    try{try{owned=owner.WaitOne(0);}catch(AbandonedMutexException){throw new InvalidDataException("prior_installer_owner_unknown");} if(!owned)return 23;
    byte[] zip;
    using (Stream embedded = Assembly.GetExecutingAssembly().GetManifestResourceStream("OnlinePackage684")) {
     // The length is checked before copying into memory, and the hash afterwards.
     Need(embedded != null && embedded.Length == SinglePins699.Bytes, "embedded_package_missing");
     using (MemoryStream ms = new MemoryStream()) { embedded.CopyTo(ms); zip = ms.ToArray(); }
    }
    Need(Hash(new MemoryStream(zip)) == SinglePins699.Zip, "embedded_package_hash");
    VerifyAndExtract(package, zip);
    if (extractOnly) return 0;
    string entry = Path.Combine(package, "PrivaviaInstall.exe");
    ProcessStartInfo psi = new ProcessStartInfo(entry){Arguments=string.Join(" ",setupArgs.Select(Quote)),WorkingDirectory=package,UseShellExecute=false,CreateNoWindow=true,WindowStyle=ProcessWindowStyle.Hidden};
    // These variables are removed, and PATH is then rebuilt with only System32.
    string[] ambient={"PATH","PYTHONPATH","PYTHONHOME","NODE_OPTIONS","NODE_PATH","TCL_LIBRARY","TK_LIBRARY"};
    foreach(string k in ambient) psi.EnvironmentVariables.Remove(k);
    // For example, C:\Windows gives C:\, which is trimmed to C:.
    string root=Environment.GetEnvironmentVariable("SystemRoot"); psi.EnvironmentVariables["SystemRoot"]=root; psi.EnvironmentVariables["SystemDrive"]=Path.GetPathRoot(root).TrimEnd('\\'); psi.EnvironmentVariables["PATH"]=Path.Combine(root,"System32");
    // Main returns the child's exit code unchanged.
    using(var child=Process.Start(psi)){ File.WriteAllText(Path.Combine(Root,"child-"+child.Id+".json"),Serializer.Serialize(new{pid=child.Id,launched=true,entry=entry}),System.Text.Encoding.UTF8); child.WaitForExit(); File.WriteAllText(Path.Combine(Root,"child-"+child.Id+"-exit.json"),Serializer.Serialize(new{pid=child.Id,code=child.ExitCode,terminal=true}),System.Text.Encoding.UTF8); return child.ExitCode;}
    } finally { if(owned) owner.ReleaseMutex(); }
   }
  } catch (Exception ex) {
   // Errors while writing the report are swallowed so that the original exception decides the
   // result.
   try{ if(Root!=null&&Directory.Exists(Root)) File.WriteAllText(Path.Combine(Root,"failure-"+Guid.NewGuid().ToString("N")+".json"),Serializer.Serialize(new{error=ex.GetType().Name,message=ex.Message,terminal=true,launched=false}),System.Text.Encoding.UTF8);}catch{}
   // The dialog appears only when the program was started with no arguments.
   if (args.Length == 0) MessageBox.Show("설치를 시작하지 못했습니다. 기존 자료는 보존했습니다.\n" + ex.Message, "H-Supporter 설치");
   return 17;
  } finally {
   foreach (FileStream hold in Holds) hold.Dispose();
  }
 }
}
/// <summary>
/// The Zip hash also names the work folder and fills the record file, and Bytes is the exact
/// resource length.
/// </summary>
public static class SinglePins699 { public const string Zip = "babe9e3395dfdf6754051f99bde24cd6194500d824fcce773f35a8e1eb63889a"; public const long Bytes = 2060067L; }
