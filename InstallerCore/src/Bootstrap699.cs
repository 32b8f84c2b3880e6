/*
 * Starts a bundled Python helper only after checking a pinned payload folder. Main chooses
 * installed mode when a DPAPI record exists under control. That record must match this
 * executable's folder, the pinned bundle hash and this executable's own hash. Otherwise it uses
 * first-run mode, where arguments are validated and the payload comes from --payload or a default
 * folder. While holding a per-folder mutex, Verify hashes the manifest, every listed file and the
 * helper scripts, and keeps each handle open until the child exits. It then returns for --check,
 * manages a shortcut, or runs pythonw.exe with a reduced environment and returns its exit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using System.Diagnostics;

/// <summary>
/// Bundle is the expected SHA-256 of the manifest and must also be the payload folder's name;
/// Helpers maps each helper script name to its expected hash.
/// </summary>
public static class Pins699{public const string Bundle="3cc512020fff51eb957692ba228212f86415b7de8f35815d90452f4e681347b7";public static readonly Dictionary<string,string> Helpers=new Dictionary<string,string>{{"installer699.py","78fe7008bb3d393bd2a172e098a23f2a778978bba1dde739007d73f91c703c03"},{"trust699.py","01402961f131df65388cad0a618f0b3a1fb68e409a5ea88c051743f8f77baf1f"},{"flow699.py","c2b9cdc77e36f71096cd7b07a151a4cc4e45e761c527a94d4cd342971038accb"}};}
public static class Bootstrap699{
static JavaScriptSerializer Serializer=new JavaScriptSerializer{MaxJsonLength=16000000};
/// <summary>
/// Every validation failure becomes an InvalidDataException whose message is the short code, which
/// Main's catch then reports.
/// </summary>
static void Need(bool b,string m){if(!b)throw new InvalidDataException(m);}
/// <summary>
/// Hashes from the stream's current position to its end as lowercase hex without dashes, so bytes
/// 0xAB,0x01 give "ab01"; a stream read again afterwards needs its Position reset.
/// </summary>
static string Hash(Stream s){using(var a=SHA256.Create())return BitConverter.ToString(a.ComputeHash(s)).Replace("-","").ToLowerInvariant();}
static string Hash(string p){using(var f=File.OpenRead(p))return Hash(f);}
static string Safe(string p){
 // Only drive-letter paths such as C:\x pass; UNC and \\-prefixed device paths are refused, and so
 // is a bare C:\ because its length is 3.
 Need(Path.IsPathRooted(p)&&p.Length>3&&p[1]==':'&&!p.StartsWith("\\\\"),"absolute_local_path");
 // The input must already equal its full form (ignoring case), so forward slashes, doubled
 // separators or . and .. segments are rejected instead of normalized.
 Need(string.Equals(p,Path.GetFullPath(p),StringComparison.OrdinalIgnoreCase),"canonical_path");
 p=Path.GetFullPath(p);string name=p.Substring(3);
 // Components that are empty, end in a dot or space, or contain a colon are refused, which
 // excludes trailing-dot aliases and stream names; a trailing separator yields an empty component
 // and fails too.
 foreach(var x in name.Split(Path.DirectorySeparatorChar)){Need(x.Length>0&&!x.EndsWith(".")&&!x.EndsWith(" ")&&!x.Contains(":"),"path_alias");}
 // Checks the path and every existing ancestor for the reparse-point attribute; GetDirectoryName
 // returns null at the drive root, ending the loop.
 for(string q=p;q!=null;q=Path.GetDirectoryName(q.TrimEnd(Path.DirectorySeparatorChar)))if(File.Exists(q)||Directory.Exists(q))Need((File.GetAttributes(q)&FileAttributes.ReparsePoint)==0,"reparse");
 return p;
}
/// <summary>
/// Applies Windows argument quoting: backslashes stay literal unless they precede a quote, so a run
/// of k before a quote becomes 2k+1 and a trailing run is doubled, e.g. C:\d\ becomes "C:\d\\".
/// </summary>
static string Quote(string s){Need(s!=null&&!s.Contains("\0")&&!s.Contains("\n")&&!s.Contains("\r"),"arg");var b=new StringBuilder("\"");int k=0;foreach(char c in s){if(c=='\\')k++;else{if(c=='"'){b.Append('\\',k*2+1);b.Append(c);}else{b.Append('\\',k);b.Append(c);}k=0;}}b.Append('\\',k*2);b.Append('"');return b.ToString();}
/// <summary>
/// The caller owns the returned open streams and must dispose them; on any failure they are
/// disposed here and the exception is rethrown.
/// </summary>
static List<FileStream> Verify(string root,string helpers){
 var keep=new List<FileStream>();
 try{
  // The manifest is held open like the files below and parsed from the same handle, so the bytes
  // parsed are the bytes hashed.
  string p=Safe(Path.Combine(root,"application-manifest.json"));var mf=new FileStream(p,FileMode.Open,FileAccess.Read,FileShare.Read);keep.Add(mf);Need(Hash(mf)==Pins699.Bundle,"bundle_pin");mf.Position=0;
  var m=Serializer.Deserialize<Dictionary<string,object>>(new StreamReader(mf,Encoding.UTF8).ReadToEnd());var files=(System.Collections.IEnumerable)m["files"];
  // Seeded with the manifest path so the inventory comparison accepts the manifest itself.
  var seen=new HashSet<string>(StringComparer.OrdinalIgnoreCase){p};
  foreach(Dictionary<string,object> e in files){
   // Manifest paths use forward slashes; rooted paths, empty, . or .. segments and colons are
   // refused.
   string rel=(string)e["path"];Need(!Path.IsPathRooted(rel) && Array.TrueForAll(rel.Split('/'),x=>x!=".." && x!="." && x!="") && !rel.Contains(":"),"member_path");
   // Case-insensitive, so "A/x" and "a/X" count as a duplicate.
   string fp=Safe(Path.Combine(root,rel.Replace('/','\\')));Need(seen.Add(fp),"duplicate_path");
   var f=new FileStream(fp,FileMode.Open,FileAccess.Read,FileShare.Read);keep.Add(f);
   // The handle stays in keep with read-only sharing, so other writers are refused while it is
   // held.
   Need(f.Length==Convert.ToInt64(e["bytes"]) && Hash(f)==(string)e["sha256"],"product_file_pin");
  }
  var actual=new HashSet<string>(StringComparer.OrdinalIgnoreCase);var stack=new Stack<string>();stack.Push(root);
  // Every visited directory and file passes Safe, so a reparse point anywhere in the tree fails;
  // empty directories add no entries.
  while(stack.Count>0){string d=Safe(stack.Pop());foreach(var f in Directory.GetFiles(d))actual.Add(Safe(f));foreach(var sd in Directory.GetDirectories(d))stack.Push(Safe(sd));}
  // The folder must contain exactly the listed files plus the manifest, with none extra or
  // missing.
  Need(actual.SetEquals(seen),"exact_inventory");
  // Helpers come from the executable's folder on first run and from control when installed; they
  // are hashed but not part of the inventory.
  foreach(var h in Pins699.Helpers){string fp=Safe(Path.Combine(helpers,h.Key));var f=new FileStream(fp,FileMode.Open,FileAccess.Read,FileShare.Read);keep.Add(f);Need(Hash(f)==h.Value,"helper_pin");}
  return keep;
 }catch{foreach(var f in keep)f.Dispose();throw;}
}
/// <summary>
/// With create the shortcut must not exist yet, otherwise it must exist; either way its target,
/// working directory and empty arguments are read back and must match.
/// </summary>
static void Shortcut(string self,string home,bool create){
 string n=Safe(Path.Combine(home,"H-Supporter.lnk"));Need(create?!File.Exists(n):File.Exists(n),"shortcut_existing_or_missing");
 object shell=null,lnk=null;
 try{
  shell=Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell",true));
  lnk=shell.GetType().InvokeMember("CreateShortcut",BindingFlags.InvokeMethod,null,shell,new object[]{n});
  var l=lnk.GetType();
  if(create){
   l.InvokeMember("TargetPath",BindingFlags.SetProperty,null,lnk,new object[]{self});
   l.InvokeMember("WorkingDirectory",BindingFlags.SetProperty,null,lnk,new object[]{home});
   l.InvokeMember("Arguments",BindingFlags.SetProperty,null,lnk,new object[]{""});
   l.InvokeMember("Description",BindingFlags.SetProperty,null,lnk,new object[]{"H-Supporter"});
   l.InvokeMember("Save",BindingFlags.InvokeMethod,null,lnk,null);
  }
  Need(Safe((string)l.InvokeMember("TargetPath",BindingFlags.GetProperty,null,lnk,null))==self && Safe((string)l.InvokeMember("WorkingDirectory",BindingFlags.GetProperty,null,lnk,null))==home && (string)l.InvokeMember("Arguments",BindingFlags.GetProperty,null,lnk,null)=="","shortcut_binding");
  Need(File.Exists(n),"shortcut_not_created");
 }finally{if(lnk!=null)System.Runtime.InteropServices.Marshal.FinalReleaseComObject(lnk);if(shell!=null)System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shell);}
}
/// <summary>
/// Each token may appear once; value options skip their next token, e.g. "--install --base C:\b"
/// fails because --data is missing.
/// </summary>
static void ValidateArgs(string[] a){
 var seen=new HashSet<string>();
 for(int i=0;i<a.Length;i++){
  string x=a[i];Need(seen.Add(x),"duplicate_arg");
  if(new[]{"--payload","--base","--data","--sender","--broadcaster"}.Contains(x)){Need(i+1<a.Length,"missing_arg");i++;}
  else Need(new[]{"--check","--inspect-ui","--install"}.Contains(x),"unknown_arg");
 }
 if(Array.Exists(a,x=>x=="--install"))Need(Array.Exists(a,x=>x=="--base")==Array.Exists(a,x=>x=="--data"),"install_paths_pair_required");
}
[STAThread] public static int Main(string[] args){
 AppContext.SetSwitch("Switch.System.IO.UseLegacyPathHandling",false);
 AppContext.SetSwitch("Switch.System.IO.BlockLongPaths",false);
 try{
 string self=Safe(Assembly.GetExecutingAssembly().Location),home=Path.GetDirectoryName(self);
 bool installed=File.Exists(Path.Combine(home,"control","installation.dpapi"));
 bool check=Array.Exists(args,x=>x=="--check"),inspectUi=Array.Exists(args,x=>x=="--inspect-ui");
 string helpers,versioned;
 if(installed){
  // Installed mode accepts no arguments or exactly one of the three single flags.
  Need(args.Length==0 || args.SequenceEqual(new[]{"--check"}) || args.SequenceEqual(new[]{"--create-shortcut"}) || args.SequenceEqual(new[]{"--check-shortcut"}),"installed_args");
  helpers=Path.Combine(home,"control");
  // CurrentUser scope means only the same Windows user can decrypt the record.
  var bytes=ProtectedData.Unprotect(File.ReadAllBytes(Path.Combine(helpers,"installation.dpapi")),null,DataProtectionScope.CurrentUser);
  // Replacing this executable or moving the folder changes the hash or path and fails
  // install_binding.
  var record=Serializer.Deserialize<Dictionary<string,object>>(Encoding.UTF8.GetString(bytes));Need((string)record["contract"]=="C05-local-first-install699/v1" && Safe((string)record["install_root"])==home && (string)record["bundle_sha256"]==Pins699.Bundle && (string)record["bootstrap_sha256"]==Hash(self),"install_binding");
  versioned=Path.Combine(home,"versions",Pins699.Bundle);
 }else{
  helpers=home;
  // pi is used only after ValidateArgs has ensured a value follows --payload.
  int pi=Array.IndexOf(args,"--payload");ValidateArgs(args);
  string payload=pi>=0?Safe(args[pi+1]):Path.Combine(home,"payload",Pins699.Bundle);
  versioned=payload;
 }
 versioned=Safe(versioned);Need(Path.GetFileName(versioned)==Pins699.Bundle,"bundle_directory");
 // Named from the hash of the lowercased folder, so instances for the same folder exclude each
 // other within the session.
 using(var mutex=new Mutex(false,"Local\\HachuInstall699-"+HashBytes(Encoding.UTF8.GetBytes(home.ToLowerInvariant())))){
  bool owned=false;
  // WaitOne(0) never waits; an abandoned mutex counts as owned, and a busy one returns 23.
  try{try{owned=mutex.WaitOne(0);}catch(AbandonedMutexException){owned=true;}if(!owned)return 23;
  var keep=Verify(versioned,helpers);
  try{
  if(check)return 0;
  if(installed && (args.Contains("--create-shortcut")||args.Contains("--check-shortcut"))){Shortcut(self,home,args.Contains("--create-shortcut"));return 0;}
  string python=Path.Combine(versioned,"runtime","python","pythonw.exe");
  string helper=Path.Combine(helpers,"installer699.py");
  // -I runs Python isolated, -B skips bytecode writing, and -X utf8 forces UTF-8 mode.
  var mode=new List<string>{"-I","-B","-X","utf8",helper};
  if(installed){mode.AddRange(new[]{"--open","--base",home});}
  else{
   mode.AddRange(new[]{args.Contains("--install")?"--install":"--gui","--source",versioned,"--bootstrap",self});if(inspectUi)mode.Add("--inspect-ui");
   foreach(string name in new[]{"--base","--data","--sender","--broadcaster"}){int i=Array.IndexOf(args,name);if(i>=0)mode.AddRange(new[]{name,args[i+1]});}
  }
  var psi=new ProcessStartInfo(python){Arguments=string.Join(" ",mode.Select(Quote)),WorkingDirectory=versioned,UseShellExecute=false,CreateNoWindow=true,WindowStyle=ProcessWindowStyle.Hidden};
  // Inherited variables are removed first so only the bundled runtime and System32 are searched.
  foreach(string name in new[]{"PATH","PYTHONPATH","PYTHONHOME","NODE_OPTIONS","NODE_PATH","TCL_LIBRARY","TK_LIBRARY"})psi.EnvironmentVariables.Remove(name);
  string pdir=Path.Combine(versioned,"runtime","python"),sysRoot=Environment.GetEnvironmentVariable("SystemRoot");
  psi.EnvironmentVariables["SystemRoot"]=sysRoot;psi.EnvironmentVariables["SystemDrive"]=Path.GetPathRoot(sysRoot).TrimEnd('\\');
  psi.EnvironmentVariables["PATH"]=pdir+";"+Path.Combine(sysRoot,"System32");
  psi.EnvironmentVariables["TCL_LIBRARY"]=Path.Combine(pdir,"tcl","tcl8.6");
  psi.EnvironmentVariables["TK_LIBRARY"]=Path.Combine(pdir,"tcl","tk8.6");
  psi.EnvironmentVariables["PLAYWRIGHT_SKIP_BROWSER_DOWNLOAD"]="1";
  bool install=args.Contains("--install") && !installed;
  if(install)psi.RedirectStandardError=true;
  // Stderr is copied through before WaitForExit, which keeps the pipe from filling and blocking
  // the child.
  using(var p=Process.Start(psi)){if(install)using(var err=Console.OpenStandardError())p.StandardError.BaseStream.CopyTo(err);p.WaitForExit();return p.ExitCode;}
  }finally{foreach(var f in keep)f.Dispose();}
  }finally{if(owned)mutex.ReleaseMutex();}
 }
 }catch(Exception ex){
  // --check prints type and message, --install writes one JSON line to stderr, and any other run
  // shows a dialog; all return 17.
  if(args.Contains("--check"))Console.Error.WriteLine(ex.GetType().Name+":"+ex.Message);
  else if(args.Contains("--install")){var body=Encoding.UTF8.GetBytes(Serializer.Serialize(new{error=ex.GetType().Name,message=ex.Message,downgrade_evidence_written=false})+"\n");using(var e=Console.OpenStandardError())e.Write(body,0,body.Length);}
  else MessageBox.Show("설치를 진행하지 못했습니다. 기존 자료는 그대로 유지됩니다.\n"+ex.Message,"H-Supporter 설치");
  return 17;
 }
}
static string HashBytes(byte[] b){using(var m=new MemoryStream(b))return Hash(m);}
}
