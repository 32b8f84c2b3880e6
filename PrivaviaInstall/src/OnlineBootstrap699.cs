/*
 * Bootstraps an installer by checking its own pinned files and a JSON download plan, then
 * preparing a payload and handing it to InstallerCore.exe, either from the command line or from a
 * WinForms window. Preparation downloads a pinned CPython zip, extracts a verified subset into
 * setup-cache\seed, runs a fetch script with that interpreter, and then has InstallerCore.exe
 * check the payload. Every file passed to Exact stays open in Holds until Main exits. Main does
 * this work under a mutex tied to the install folder. The worker thread writes the static Stage
 * field, and the window's timer polls it to drive the progress bar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
public static class OnlineBootstrap699 {
 /// <summary>
 /// The raised MaxJsonLength lets a plan larger than the serializer's default limit deserialize.
 /// The same instance also writes the child and failure records.
 /// </summary>
 static JavaScriptSerializer Serializer=new JavaScriptSerializer{MaxJsonLength=16000000};
 /// <summary>
 /// Stage is volatile because the install thread writes it while the UI timer reads it. Seeded
 /// survives retries within one process. Holds owns the read handles opened by Exact and is
 /// disposed only in Main's finally.
 /// </summary>
 static string Home,Cache; static volatile int Stage; static bool Seeded; static List<FileStream> Holds=new List<FileStream>();
 static void Need(bool b,string m){ if(!b) throw new InvalidDataException(m); }
 /// <summary>
 /// Reads the stream from its current position to the end and returns lowercase hex with no dashes,
 /// so results compare directly with the hex strings in the plan and pins.
 /// </summary>
 static string Hash(Stream s){ using(SHA256 a=SHA256.Create()) return BitConverter.ToString(a.ComputeHash(s)).Replace("-","").ToLowerInvariant(); }
 static string Hash(string p){ using(var s=File.OpenRead(p)) return Hash(s); }
 /// <summary>
 /// Accepts only drive-letter absolute paths longer than the bare root, so "C:\" and UNC paths
 /// fail. The path must already equal its full form, so ".." or relative segments fail. Each
 /// component after the root must be non-empty with no trailing dot or space and no colon; a
 /// trailing backslash yields an empty component and fails. It then walks every existing ancestor
 /// up to the drive root and rejects any that is a reparse point.
 /// </summary>
 static string Safe(string p){ Need(Path.IsPathRooted(p)&&p.Length>3&&p[1]==':'&&!p.StartsWith(@"\\"),"local_absolute_path"); Need(p==Path.GetFullPath(p),"path_alias"); string m=p.Substring(3); foreach(string part in m.Split(Path.DirectorySeparatorChar)){Need(part.Length>0&&!part.EndsWith(".")&&!part.EndsWith(" ")&&!part.Contains(":"),"path_alias");} for(string c=p;c!=null;c=Path.GetDirectoryName(c.TrimEnd(Path.DirectorySeparatorChar))) if(File.Exists(c)||Directory.Exists(c)) Need((File.GetAttributes(c)&FileAttributes.ReparsePoint)==0,"reparse_path"); return p;}
 /// <summary>
 /// Validates a zip entry name that uses forward slashes and returns it without a trailing slash,
 /// so the directory entry "Lib/" becomes "Lib". Absolute, backslashed, colon-bearing, "." or ".."
 /// segments and empty segments such as "a//b" are rejected.
 /// </summary>
 static string Rel(string s){ Need(!string.IsNullOrEmpty(s)&&!s.StartsWith("/")&&!s.Contains(@"\")&&!s.Contains(":")&&!s.TrimEnd('/').Split('/').Any(x=>x==""||x=="."||x==".."||x.EndsWith(".")||x.EndsWith(" ")),"archive_path"); return s.TrimEnd('/'); }
 /// <summary>
 /// Builds one argument by Windows command-line quoting rules. A run of backslashes before a quote
 /// is doubled plus one, and trailing backslashes are doubled before the closing quote. For
 /// example, C:\dir\ becomes "C:\dir\\", and a\"b becomes "a\\\"b". Embedded NUL or line breaks are
 /// refused.
 /// </summary>
 static string Quote(string s){ Need(!s.Contains("\0")&&!s.Contains("\n")&&!s.Contains("\r"),"arg"); var a=new StringBuilder("\""); int backslashes=0; foreach(char c in s){ if(c=='\\'){backslashes++;continue;} a.Append('\\',c=='"'?backslashes*2+1:backslashes); a.Append(c); backslashes=0;} a.Append('\\',backslashes*2); a.Append('"'); return a.ToString(); }
 /// <summary>
 /// A size below zero skips the length check. The stream is opened with FileShare.Read and added to
 /// Holds before hashing, so it stays open after the check, and even after a failed one, until
 /// Main's finally. While it is open, other openers can read the file but not write to it.
 /// </summary>
 static void Exact(string p,long size,string sha){ Safe(p); var s=new FileStream(p,FileMode.Open,FileAccess.Read,FileShare.Read); Holds.Add(s); Need((size<0||s.Length==size)&&Hash(s)==sha,"file_hash:"+Path.GetFileName(p)); }
 static Dictionary<string,object> Json(string p){return Serializer.Deserialize<Dictionary<string,object>>(File.ReadAllText(p,Encoding.UTF8));}
 static void Download(Dictionary<string,object> a,string dest){
  // A file already at the destination is not downloaded again; it must match the expected size and
  // hash, or the call throws.
  long bytes=Convert.ToInt64(a["bytes"]); string sha=(string)a["sha256"], url=(string)a["url"]; Safe(dest); if(File.Exists(dest)){Exact(dest,bytes,sha);return;}
  // A leftover partial from an earlier attempt is deleted, and CreateNew then makes sure it is never
  // appended to or reused.
  Need(url.StartsWith("https://www.python.org/ftp/python/3.14.4/"),"seed_official_url"); string part=dest+".partial"; File.Delete(part);
  // Redirects are refused, so only a direct 200 from the pinned URL prefix is accepted. The proxy
  // is bypassed and both timeouts are 30 seconds.
  var req=(HttpWebRequest)WebRequest.Create(url); req.AllowAutoRedirect=false; req.Proxy=null; req.Timeout=30000; req.ReadWriteTimeout=30000; req.UserAgent="Privavia-Installer/0.0.699";
  var sw=Stopwatch.StartNew();
  // A missing Content-Length (-1) is allowed, but the running byte count may never exceed the
  // plan's size, and the whole transfer must finish within 600 seconds. The final count must equal
  // the size exactly.
  using(var resp=(HttpWebResponse)req.GetResponse()){ Need(resp.StatusCode==HttpStatusCode.OK&&(resp.ContentLength<0||resp.ContentLength==bytes),"seed_response"); using(var input=resp.GetResponseStream()) using(var output=new FileStream(part,FileMode.CreateNew,FileAccess.Write,FileShare.None)){ var buf=new byte[1024*1024]; long n=0;int r; while((r=input.Read(buf,0,buf.Length))>0){n+=r; Need(n<=bytes&&sw.Elapsed.TotalSeconds<=600,"seed_download_limit"); output.Write(buf,0,r);} Need(n==bytes,"seed_size"); } }
  // The partial file is hashed before being renamed. Exact then reopens and holds the final file,
  // so it can't change before extraction reads it.
  Need(Hash(part)==sha,"seed_sha256"); File.Move(part,dest); Exact(dest,bytes,sha);
 }
 static void Seed(Dictionary<string,object> plan){
  // A seed folder left by another run is refused rather than trusted, because only files extracted
  // and verified in this process count.
  string seed=Safe(Path.Combine(Cache,"seed")); Need(!Directory.Exists(seed),"existing_seed_without_ready_preserved");
  // If several archives carry the id "cpython", the last one wins. Having none fails with
  // python_input.
  Dictionary<string,object> python=null; foreach(Dictionary<string,object> a in (System.Collections.IEnumerable)plan["archives"]) if((string)a["id"]=="cpython") python=a; Need(python!=null,"python_input");
  string down=Safe(Path.Combine(Cache,"downloads")); Directory.CreateDirectory(down); string archive=Safe(Path.Combine(down,(string)python["cache_name"])); Download(python,archive); Directory.CreateDirectory(seed);
  using(var z=ZipFile.OpenRead(archive)){
   var entries=new Dictionary<string,ZipArchiveEntry>(StringComparer.OrdinalIgnoreCase);long total=0;
   // Names go through Rel and into a case-insensitive map, so entries that differ only by case
   // count as a collision. The file-type bits of the Unix mode in the upper 16 bits of
   // ExternalAttributes must be absent, regular file or directory. Declared uncompressed sizes
   // must total under 2 GiB.
   foreach(ZipArchiveEntry e in z.Entries){ string n=Rel(e.FullName); Need(!entries.ContainsKey(n),"zip_collision"); int mode=(e.ExternalAttributes>>16)&0xF000; Need(mode==0||mode==0x8000||mode==0x4000,"zip_special"); total+=e.Length; Need(total<2147483648L,"zip_limit"); entries.Add(n,e);}
   // Only plan files from the cpython archive under runtime/python/ are extracted, so
   // "runtime/python/python.exe" lands at seed\runtime\python\python.exe, the path Prepare runs. A
   // member missing from the map throws KeyNotFoundException. CreateNew refuses to overwrite, and
   // each result is hashed and held.
   foreach(Dictionary<string,object> f in (System.Collections.IEnumerable)plan["files"]){ if((string)f["archive_id"]!="cpython"||!((string)f["path"]).StartsWith("runtime/python/"))continue; string target=Safe(Path.Combine(seed,Rel((string)f["path"]).Replace('/',Path.DirectorySeparatorChar))); var ze=entries[(string)f["member"]]; Need(ze.Length==Convert.ToInt64(f["bytes"]),"seed_member_size"); Directory.CreateDirectory(Path.GetDirectoryName(target)); using(var i=ze.Open()) using(var o=new FileStream(target,FileMode.CreateNew,FileAccess.Write,FileShare.None)) i.CopyTo(o); Exact(target,Convert.ToInt64(f["bytes"]),(string)f["sha256"]);}
  }
  // Writes the "owned_python_pth" entries from their inline text as UTF-8 without a BOM. Each is
  // then checked against the plan's size and hash like an extracted file.
  foreach(Dictionary<string,object> e in (System.Collections.IEnumerable)plan["generated"]) if((string)e["recipe"]=="owned_python_pth"){ string target=Safe(Path.Combine(seed,((string)e["path"]).Replace('/',Path.DirectorySeparatorChar))); using(var o=new FileStream(target,FileMode.CreateNew,FileAccess.Write)){ var bytes=Encoding.UTF8.GetBytes((string)e["text"]); o.Write(bytes,0,bytes.Length);} Exact(target,Convert.ToInt64(e["bytes"]),(string)e["sha256"]);}
 }
 static int Run(string exe,IEnumerable<string> args,string cwd,string output){
  // The arguments pass through Quote one by one, so a value containing spaces or quotes reaches
  // the child as a single argument.
  var psi=new ProcessStartInfo(exe){Arguments=string.Join(" ",args.Select(Quote)),WorkingDirectory=cwd,UseShellExecute=false,CreateNoWindow=true,WindowStyle=ProcessWindowStyle.Hidden};
  foreach(string k in new[]{"PATH","PYTHONPATH","PYTHONHOME","NODE_OPTIONS","NODE_PATH","TCL_LIBRARY","TK_LIBRARY"})psi.EnvironmentVariables.Remove(k);
  // The listed variables are removed, and PATH is rebuilt as the exe's own folder plus System32.
  // SystemDrive is derived from SystemRoot, so "C:\Windows" gives "C:".
  string root=Environment.GetEnvironmentVariable("SystemRoot");psi.EnvironmentVariables["SystemRoot"]=root;psi.EnvironmentVariables["SystemDrive"]=Path.GetPathRoot(root).TrimEnd('\\');psi.EnvironmentVariables["PATH"]=Path.GetDirectoryName(exe)+";"+Path.Combine(root,"System32"); if(output!=null){psi.RedirectStandardOutput=true;psi.RedirectStandardError=true;psi.StandardOutputEncoding=Encoding.UTF8;psi.StandardErrorEncoding=Encoding.UTF8;}
  // Output is collected by event handlers on other threads, hence the locks. Child records are
  // written to the cache after start and after exit. The logs are named output plus ".stdout.log"
  // or ".stderr.log". The call blocks until exit and returns the exit code.
  using(var p=new Process{StartInfo=psi}){var so=new StringBuilder();var se=new StringBuilder();if(output!=null){p.OutputDataReceived+=(s,e)=>{if(e.Data!=null)lock(so)so.AppendLine(e.Data);};p.ErrorDataReceived+=(s,e)=>{if(e.Data!=null)lock(se)se.AppendLine(e.Data);};} Need(p.Start(),"child_start");File.WriteAllText(Path.Combine(Cache,"child-"+p.Id+".json"),Serializer.Serialize(new{pid=p.Id,exe,owned=true}),Encoding.UTF8);if(output!=null){p.BeginOutputReadLine();p.BeginErrorReadLine();}p.WaitForExit();if(output!=null){File.WriteAllText(output+".stdout.log",so.ToString(),Encoding.UTF8);File.WriteAllText(output+".stderr.log",se.ToString(),Encoding.UTF8);}File.WriteAllText(Path.Combine(Cache,"child-"+p.Id+"-exit.json"),Serializer.Serialize(new{pid=p.Id,code=p.ExitCode,owned=true}),Encoding.UTF8);return p.ExitCode;}
 }
 /// <summary>
 /// Value-taking options skip their value, so only option names enter the duplicate check. With
 /// --install, --base and --data must appear together or not at all, and --prepare-only is refused.
 /// Without --install, only an empty list or "--prepare-only" alone passes. For example, "--install
 /// --base X" fails with explicit_install_paths.
 /// </summary>
 static void ValidateArgs(string[] a){var seen=new HashSet<string>();for(int i=0;i<a.Length;i++){string x=a[i];Need(seen.Add(x),"duplicate_arg");if(new[]{"--base","--data","--sender","--broadcaster"}.Contains(x)){Need(i+1<a.Length,"missing_arg");i++;}else Need(new[]{"--prepare-only","--install"}.Contains(x),"unknown_arg");}if(a.Contains("--install"))Need(a.Contains("--base")==a.Contains("--data")&&!a.Contains("--prepare-only"),"explicit_install_paths");else Need(a.Length==0||a.SequenceEqual(new[]{"--prepare-only"}),"args");}
 [STAThread] public static int Main(string[] args){
  // 17 is the failure code, returned unless a path below sets another. 23 means another process
  // holds the folder's mutex.
  int code=17;
  try{
   AppContext.SetSwitch("Switch.System.IO.UseLegacyPathHandling",false);AppContext.SetSwitch("Switch.System.IO.BlockLongPaths",false);
   ServicePointManager.SecurityProtocol=SecurityProtocolType.Tls12;ValidateArgs(args);
   Home=Safe(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));Cache=Safe(Path.Combine(Home,"setup-cache"));
   // Pinned files are hash-checked without a size check and stay held, so the script and
   // InstallerCore.exe run later can't change in between.
   foreach(var f in OnlinePins699.Files) Exact(Path.Combine(Home,f.Key.Replace('/',Path.DirectorySeparatorChar)),-1,f.Value);
   var plan=Json(Path.Combine(Home,"download-plan699.json"));Need((string)plan["bundle_sha256"]==OnlinePins699.Bundle,"plan_bundle");
   // The name comes from the lowercased install folder's hash code, so a second launch from the
   // same folder finds the mutex taken, while other folders use their own. WaitOne(0) does not
   // wait, and an abandoned mutex is treated as failure.
   var mutex=new Mutex(false,@"Local\PrivaviaOnline684-"+Home.ToLowerInvariant().GetHashCode().ToString("x"));bool locked=false;
   try{try{locked=mutex.WaitOne(0);}catch(AbandonedMutexException){throw new InvalidDataException("prior_owner_unknown");}if(!locked)return 23;
    // The cache folder exists before the free-space check, so a failure from here on is logged to
    // failure.json inside it.
    Directory.CreateDirectory(Cache);Need(new DriveInfo(Path.GetPathRoot(Cache)).AvailableFreeSpace>=2147483648L, "need_2_GiB_free");string root=Safe(Path.Combine(Cache,"payload",OnlinePins699.Bundle));
    // From the command line, preparation always runs first. InstallerCore.exe then gets --payload
    // with the root ahead of the caller's original arguments, unless only preparation was
    // requested.
    if(args.Length>0){Prepare(plan,root);code=args.Contains("--prepare-only")?0:Run(Path.Combine(Home,"InstallerCore.exe"),new List<string>{"--payload",root}.Concat(args),Home,null);}
    else {Application.EnableVisualStyles();var ui=new Ui(plan,root);Application.Run(ui);code=ui.Result;}
   }finally{if(locked)mutex.ReleaseMutex();mutex.Close();}
  }catch(Exception e){try{if(Cache!=null&&Directory.Exists(Cache))File.WriteAllText(Path.Combine(Cache,"failure.json"),Serializer.Serialize(new{type=e.GetType().Name,message=e.Message,owned=true,cleanup_claimed=false}),Encoding.UTF8);}catch{}
   // When the cache folder was never created, the failure record goes in the install folder under
   // a unique name instead.
   try{if(Home!=null&&Directory.Exists(Home)&&!Directory.Exists(Cache))File.WriteAllText(Path.Combine(Home,"bootstrap-failure-"+Guid.NewGuid().ToString("N")+".json"),Serializer.Serialize(new{type=e.GetType().Name,message=e.Message,cache_created=false}),Encoding.UTF8);}catch{}
   // A message box appears only in window mode; command-line runs get just the exit code and the
   // JSON record.
   if(args.Length==0)MessageBox.Show("설치를 시작하지 못했어요. 받은 자료는 그대로 두었어요.\n"+Ui.Friendly(e.Message), "H-Supporter 설치");code=17;}
  finally{foreach(var h in Holds)h.Dispose();}return code;
 }
 /// <summary>
 /// Stage 1 and 2 drive the window's progress bar. The fetch script runs on the seeded interpreter
 /// isolated from user site settings (-I), without writing bytecode (-B), in UTF-8 mode, and its
 /// output goes to setup-cache\download.*.log.
 /// </summary>
 static void Prepare(Dictionary<string,object> plan,string root){
  // ready.json marks a completed fetch, so later runs skip straight to verification. A retry in the
  // window reuses the seed this run already verified and still holds open.
  Stage=1;if(!File.Exists(Path.Combine(Cache,"ready.json"))){if(!Seeded){Seed(plan);Seeded=true;}int code=Run(Path.Combine(Cache,"seed","runtime","python","python.exe"),new[]{"-I","-B","-X","utf8",Path.Combine(Home,"RuntimeFetch699.py"),"--cache",Cache},Home,Path.Combine(Cache,"download"));Need(code==0,"official_download_or_assembly_failed_check_setup_cache_logs");}
  // Verification runs on every call, even when ready.json let the fetch be skipped; a nonzero exit
  // throws.
  Stage=2;int verify=Run(Path.Combine(Home,"InstallerCore.exe"),new[]{"--payload",root,"--check"},Home,null);Need(verify==0,"exact_payload_verification_failed");
 }
 /// <summary>
 /// The installer window collects two parent folders and two IDs, runs preparation and install on a
 /// worker thread, and shows progress polled from Stage and file counts.
 /// </summary>
 sealed class Ui:Form{
  /// <summary>
  /// Used both as the custom title bar's height and as the height of the header labels.
  /// </summary>
  const int Bar=40;
  readonly Dictionary<string,object> plan;readonly string root;readonly long total;readonly int files;
  readonly TextBox baseBox,dataBox,hostBox,botBox;
  readonly Button go,open,findBase,findData;readonly Label preview,step,pct,status;readonly Panel track;readonly System.Windows.Forms.Timer tick;
  /// <summary>
  /// busy spans the worker thread's run and blocks input and closing. prepared lets a retry skip
  /// Prepare. done turns the main button into "close". shown eases toward target each tick.
  /// </summary>
  volatile bool busy;bool prepared,done,launchedShown;float shown,target;string baseDir,dataDir,error;
  public int Result=0;
  [System.Runtime.InteropServices.DllImport("user32.dll")] static extern bool ReleaseCapture();
  [System.Runtime.InteropServices.DllImport("user32.dll")] static extern IntPtr SendMessage(IntPtr h,int m,IntPtr w,IntPtr l);
  static Font UiFont(float size,bool bold){return new Font("Malgun Gothic",size,bold?FontStyle.Bold:FontStyle.Regular);}
  Label Lbl(string text,int x,int y,int w,int h,float size,bool bold,Color color,Control parent){var l=new Label{Text=text,Left=x,Top=y,Width=w,Height=h,Font=UiFont(size,bold),ForeColor=color,BackColor=Color.Transparent};parent.Controls.Add(l);return l;}
  TextBox Box(string value,int x,int y,int w,Control parent){var t=new TextBox{Text=value,Left=x,Top=y,Width=w,Font=UiFont(10.5f,false),BorderStyle=BorderStyle.FixedSingle,ForeColor=Ink};parent.Controls.Add(t);return t;}
  Button Btn(string text,int x,int y,int w,int h,bool primary,Control parent){var b=new Button{Text=text,Left=x,Top=y,Width=w,Height=h,Font=UiFont(primary?11f:9.5f,primary),FlatStyle=FlatStyle.Flat,BackColor=primary?Pink:Soft,ForeColor=primary?Color.White:Pink,Cursor=Cursors.Hand,UseVisualStyleBackColor=false};b.FlatAppearance.BorderSize=0;parent.Controls.Add(b);return b;}
  public Ui(Dictionary<string,object> plan,string root){
   // archive_bytes and product_files are the denominators for the download and file-count parts of
   // the progress bar.
   this.plan=plan;this.root=root;total=Convert.ToInt64(plan["archive_bytes"]);files=Convert.ToInt32(plan["product_files"]);
   Text="H-Supporter 설치";ClientSize=new Size(600,600);
   FormBorderStyle=FormBorderStyle.FixedSingle;MaximizeBox=false;StartPosition=FormStartPosition.CenterScreen;BackColor=Bg;Font=UiFont(10,false);try{Icon=Icon.ExtractAssociatedIcon(Application.ExecutablePath);}catch{}
   string defaultBase=Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); // product intentionally lives under AppData\Local\PrivaviaApp; user-chosen parents are still exact and collision-checked.
   Lbl("H-Supporter 설치",28,22,540,Bar,19,true,Pink,this);
   Lbl("방송 도우미를 내 PC에 설치해요. 기존 파일은 덮지 않고, 키는 비어 있고 수신은 꺼진 채로 시작해요.",30,64,540,Bar,9.5f,false,Mute,this);
   var card=new Panel{Left=24,Top=110,Width=552,Height=290,BackColor=Color.White};
   card.Paint+=(s,e)=>{using(var p=new Pen(Line))e.Graphics.DrawRectangle(p,0,0,card.Width-1,card.Height-1);};Controls.Add(card);
   Lbl("프로그램 둘 곳 (이 안에 PrivaviaApp 폴더를 만들어요)",18,14,500,20,9.5f,true,Ink,card);
   baseBox=Box(defaultBase,18,38,410,card);findBase=Btn("찾기",438,36,96,30,false,card);
   Lbl("자료 둘 곳 (이 안에 PrivaviaData 폴더를 만들어요)",18,78,500,20,9.5f,true,Ink,card);
   dataBox=Box(defaultBase,18,102,410,card);findData=Btn("찾기",438,100,96,30,false,card);
   Lbl("내 방송 아이디",18,144,250,20,9.5f,true,Ink,card);hostBox=Box("",18,168,250,card);
   Lbl("봇 아이디",284,144,250,20,9.5f,true,Ink,card);botBox=Box("",284,168,250,card);
   preview=Lbl("",18,212,516,66,9,false,Mute,card);
   step=Lbl("준비됐어요. 「설치하기」를 눌러 주세요.",28,414,440,24,10.5f,true,Ink,this);pct=Lbl("",470,414,102,24,10.5f,true,Pink,this);pct.TextAlign=ContentAlignment.MiddleRight;
   track=new Panel{Left=28,Top=444,Width=544,Height=14,BackColor=Bg};track.Paint+=PaintTrack;Controls.Add(track);
   status=Lbl("내려받기는 처음 한 번만 해요(약 255MB). 인터넷 속도에 따라 몇 분 걸릴 수 있어요.",28,468,544,56,9.5f,false,Mute,this);
   open=Btn("설치 폴더 열기",28,536,170,44,false,this);open.Visible=false;
   go=Btn("설치하기",372,536,200,44,true,this);AcceptButton=go;
   findBase.Click+=(s,e)=>Choose(baseBox,"프로그램을 둘 부모 폴더를 골라 주세요");findData.Click+=(s,e)=>Choose(dataBox,"자료를 둘 부모 폴더를 골라 주세요");baseBox.TextChanged+=(s,e)=>Preview();dataBox.TextChanged+=(s,e)=>Preview();Preview();
   go.Click+=(s,e)=>Go();open.Click+=(s,e)=>{try{if(baseDir!=null&&Directory.Exists(baseDir))Process.Start("explorer.exe",Quote(baseDir));}catch{}};
   // The 250 ms timer drives both the progress estimate and the bar's easing.
   tick=new System.Windows.Forms.Timer{Interval=250};tick.Tick+=(s,e)=>Tick();tick.Start();FormClosing+=GuardClose;
   // Must run last, because it shifts every control already added down by Bar before adding the
   // bar itself at the top.
   BuildTitleBar();
  }
  protected override CreateParams CreateParams{get{var c=base.CreateParams;c.Style|=0x000A0000;c.ClassStyle|=0x00020000;return c;}}
  /// <summary>
  /// Draws a one-pixel outline, since the window has no system border after BuildTitleBar.
  /// </summary>
  protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);using(var p=new Pen(Line))e.Graphics.DrawRectangle(p,0,0,ClientSize.Width-1,ClientSize.Height-1);}
  /// <summary>
  /// Wired to MouseDown on the bar, icon and title; only the left button acts.
  /// </summary>
  void Drag(object s,MouseEventArgs e){if(e.Button!=MouseButtons.Left)return;ReleaseCapture();SendMessage(Handle,0xA1,(IntPtr)2,IntPtr.Zero);}
  Button Glyph(string glyph,int x,bool danger,Control parent){var b=new Button{Text=glyph,Left=x,Top=0,Width=46,Height=39,Font=new Font("Segoe MDL2 Assets",9f),ForeColor=Mute,BackColor=Color.Transparent,FlatStyle=FlatStyle.Flat,TabStop=false,Cursor=Cursors.Hand,UseVisualStyleBackColor=false};b.FlatAppearance.BorderSize=0;b.FlatAppearance.MouseOverBackColor=danger?Pink:Color.FromArgb(255,246,250);b.FlatAppearance.MouseDownBackColor=danger?Color.FromArgb(190,40,100):Color.White;b.MouseEnter+=(s,e)=>b.ForeColor=danger?Color.White:Ink;b.MouseLeave+=(s,e)=>b.ForeColor=Mute;parent.Controls.Add(b);return b;}
  void BuildTitleBar(){
   foreach(Control c in Controls)c.Top+=Bar;
   // Removing the border and growing the height from 600 to 640 makes room for the 40-pixel shift
   // applied to every control.
   FormBorderStyle=FormBorderStyle.None;ClientSize=new Size(600,640);
   var bar=new Panel{Left=1,Top=1,Width=598,Height=39};
   bar.Paint+=(s,e)=>{using(var g=new System.Drawing.Drawing2D.LinearGradientBrush(bar.ClientRectangle,Color.FromArgb(255,228,239),Color.FromArgb(255,212,230),0f))e.Graphics.FillRectangle(g,bar.ClientRectangle);using(var p=new Pen(Line))e.Graphics.DrawLine(p,0,bar.Height-1,bar.Width,bar.Height-1);};
   var icon=new PictureBox{Left=12,Top=9,Width=20,Height=20,SizeMode=PictureBoxSizeMode.Zoom,BackColor=Color.Transparent};try{icon.Image=new Icon(Icon,32,32).ToBitmap();}catch{}
   bar.Controls.Add(icon);
   var title=Lbl("H-Supporter 설치",38,0,300,39,9.5f,true,Ink,bar);title.TextAlign=ContentAlignment.MiddleLeft;
   var min=Glyph("\uE921",506,false,bar);var cx=Glyph("\uE8BB",552,true,bar);
   min.Click+=(s,e)=>WindowState=FormWindowState.Minimized;cx.Click+=(s,e)=>Close();
   foreach(Control c in new Control[]{bar,icon,title}){c.MouseDown+=Drag;}
   Controls.Add(bar);bar.BringToFront();
  }
  void PaintTrack(object s,PaintEventArgs e){
   var g=e.Graphics;g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
   var r=new RectangleF(0,0,track.Width-1,track.Height-1);
   using(var back=new SolidBrush(Soft))Round(g,back,r);
   // shown is clamped to 0–100. For example, at 50% the 543-pixel-wide rect fills 271.5 pixels.
   float w=r.Width*Math.Max(0,Math.Min(100,shown))/100;
   // The fill is skipped while narrower than the track's height, because Round uses the height as
   // the end-cap diameter and a narrower shape would fold over itself.
   if(w>=r.Height)using(var fill=new SolidBrush(Pink))Round(g,fill,new RectangleF(0,0,w,r.Height));
  }
  /// <summary>
  /// Builds a pill shape from two half circles whose diameter is the rectangle's height, joined by
  /// straight edges.
  /// </summary>
  static void Round(Graphics g,Brush b,RectangleF r){float d=r.Height;using(var p=new System.Drawing.Drawing2D.GraphicsPath()){p.AddArc(r.X,r.Y,d,d,90,180);p.AddArc(r.Right-d,r.Y,d,d,270,180);p.CloseFigure();g.FillPath(b,p);}}
  void Choose(TextBox box,string title){
   if(busy||done)return;
   using(var d=new FolderBrowserDialog{Description=title,ShowNewFolderButton=true}){try{if(Directory.Exists(box.Text))d.SelectedPath=box.Text;}catch{}if(d.ShowDialog(this)==DialogResult.OK)box.Text=d.SelectedPath;}
  }
  /// <summary>
  /// Surrounding whitespace is trimmed, and trailing slashes are trimmed only past three
  /// characters, so "C:\" stays a drive root while "D:\Apps\ " becomes "D:\Apps".
  /// </summary>
  static string ParentOf(string v){v=(v??"").Trim();if(v.Length>3)v=v.TrimEnd('\\','/');return v;}
  void Preview(){
   string b=ParentOf(baseBox.Text),d=ParentOf(dataBox.Text);
   preview.Text="실제 프로그램 폴더: "+(b.Length>0?Path.Combine(b,"PrivaviaApp"):"(부모 폴더를 골라 주세요)")+"\n"+"실제 자료 폴더: "+(d.Length>0?Path.Combine(d,"PrivaviaData"):"(부모 폴더를 골라 주세요)");
  }
  /// <summary>
  /// Returns a user message, or null when both parents are drive-letter paths and neither target
  /// folder exists yet as a file or a directory. The installer never reuses an existing app or data
  /// folder.
  /// </summary>
  string Check(string b,string d){
   foreach(string p in new[]{b,d}){
    if(p.Length==0)return "프로그램과 자료를 둘 부모 폴더를 모두 골라 주세요.";
    if(p.Length<3||p[1]!=':'||p[2]!='\\'||!Path.IsPathRooted(p)||p.IndexOfAny(Path.GetInvalidPathChars())>=0)return "드라이브부터 시작하는 내 PC 폴더를 골라 주세요. 예: C:\\Users\\이름\\AppData\\Local";
   }
   if(Directory.Exists(Path.Combine(b,"PrivaviaApp"))||File.Exists(Path.Combine(b,"PrivaviaApp")))return "그 위치에 이미 PrivaviaApp 폴더가 있어요. 기존 앱을 쓰거나 다른 위치를 골라 주세요. (기존 자료는 덮지 않아요)";
   if(Directory.Exists(Path.Combine(d,"PrivaviaData"))||File.Exists(Path.Combine(d,"PrivaviaData")))return "그 위치에 이미 PrivaviaData 폴더가 있어요. 다른 위치를 골라 주세요. (기존 자료는 덮지 않아요)";
   return null;
  }
  void Lock(bool on){foreach(Control c in new Control[]{baseBox,dataBox,hostBox,botBox,findBase,findData})c.Enabled=!on;}
  void Go(){
   // After success or a non-retryable failure the button reads "close", so a click just closes.
   // While busy, clicks are ignored.
   if(done){Close();return;} if(busy)return;
   string b=ParentOf(baseBox.Text),d=ParentOf(dataBox.Text),host=hostBox.Text.Trim(),bot=botBox.Text.Trim();
   string check=Check(b,d);
   // CR, LF, NUL and double quotes are refused in the IDs before work starts; Quote would throw on
   // the first three.
   if(check==null&&(host+bot).IndexOfAny(new[]{'\r','\n','\0','"'})>=0)check="아이디에 쓸 수 없는 글자가 있어요.";
   if(check!=null){status.ForeColor=Pink;status.Text=check;return;}
   baseDir=Path.Combine(b,"PrivaviaApp");dataDir=Path.Combine(d,"PrivaviaData");error=null;
   busy=true;Lock(true);go.Enabled=false;go.Text="설치 중…";status.ForeColor=Mute;status.Text="창을 닫지 말고 기다려 주세요. 설치가 끝나면 앱이 자동으로 열려요.";
   // A foreground thread keeps the process alive if the window is hidden mid-install. The finally
   // always marshals Finish to the UI thread, ignoring the case where the form is already gone.
   new Thread(()=>{
    try{
     if(!prepared){Prepare(plan,root);prepared=true;}
     Stage=3;string install=Path.Combine(Cache,"install-"+DateTime.Now.ToString("yyyyMMdd-HHmmss"));
     // The chosen parents, not the final folder paths, go to InstallerCore.exe. Its output is
     // logged under a timestamped name so retries don't collide.
     int code=Run(Path.Combine(Home,"InstallerCore.exe"),new[]{"--payload",root,"--install","--base",b,"--data",d,"--sender",bot,"--broadcaster",host},Home,install);
     if(code!=0)error=LastMessage(install+".stderr.log")??"설치 도구가 "+code+" 코드로 멈췄어요.";
    }catch(Exception e){error=Friendly(e.Message);}
    finally{try{BeginInvoke(new Action(Finish));}catch{}}
   }){IsBackground=false}.Start();
  }
  static string LastMessage(string path){
   // Scans from the last line up and returns the message of the first JSON object line that has
   // one. A line that fails to parse ends the whole scan with null, because the catch wraps the
   // loop.
   try{var lines=File.ReadAllLines(path,Encoding.UTF8);for(int i=lines.Length-1;i>=0;i--){string x=lines[i].Trim();if(x.StartsWith("{")){var m=Serializer.Deserialize<Dictionary<string,object>>(x);if(m!=null&&m.ContainsKey("message"))return Friendly(Convert.ToString(m["message"]));}}}catch{}return null;
  }
  /// <summary>
  /// Substring checks run in order, so "official_download_or_assembly_failed…" maps to the download
  /// message before any later check. "file_hash:" and "exact_payload_verification_failed" map to
  /// the verification message. Anything else is shown unchanged.
  /// </summary>
  internal static string Friendly(string m){m=m??"";
   if(m.Contains("download")||m.Contains("seed_"))return "실행환경을 내려받지 못했어요. 인터넷 연결을 확인해 주세요."+" ("+m+")";
   if(m.Contains("need_2_GiB_free"))return "디스크 빈 공간이 2GB 이상 필요해요.";
   if(m.Contains("verification")||m.Contains("file_hash"))return "받은 파일 확인에 실패했어요. 파일이 바뀌었을 수 있어 설치를 멈췄어요."+" ("+m+")";
   return m;}
  void Finish(){
   busy=false;Stage=0;
   if(error==null){
    done=true;shown=target=100;pct.Text="100%";step.Text="설치 완료!";
    status.ForeColor=Mute;status.Text="다음부터는 설치 폴더의 「H-Supporter」 바로가기로 앱을 열어 주세요.";
    // If the window was hidden by GuardClose, success closes it now, which GuardClose allows
    // because busy is already false.
    go.Enabled=true;go.Text="닫기";open.Visible=true;Result=0;track.Invalidate();if(!Visible)Close();
   }else{
    Result=17;if(!Visible)Show();Activate();
    status.ForeColor=Pink;step.Text="설치를 마치지 못했어요";
    // A retry is offered only when neither target folder was created, since Check would reject
    // existing folders on a second attempt. The bar resets to 77 when preparation had already
    // finished, otherwise to 0.
    if(!Directory.Exists(baseDir)&&!Directory.Exists(dataDir)){
     status.Text=error+"\n"+"위치나 아이디를 고친 뒤 「다시 설치하기」를 눌러 주세요.";
     Lock(false);go.Enabled=true;go.Text="다시 설치하기";shown=target=prepared?77:0;pct.Text="";
    }else{
     done=true;status.Text=error+"\n"+"만들어진 자료는 지우지 않고 그대로 두었어요.";
     go.Enabled=true;go.Text="닫기";open.Visible=Directory.Exists(baseDir);
    }
    track.Invalidate();
   }
  }
  /// <summary>
  /// Counts only files directly in the folder, which includes the growing .partial file, so
  /// download progress updates while bytes arrive.
  /// </summary>
  static long Bytes(string dir){long n=0;try{if(Directory.Exists(dir))foreach(var f in new DirectoryInfo(dir).EnumerateFiles())n+=f.Length;}catch{}return n;}
  static int Count(string dir){try{return Directory.Exists(dir)?Directory.EnumerateFiles(dir,"*",SearchOption.AllDirectories).Count():0;}catch{return 0;}}
  void Tick(){
   if(busy){
    string text=null;
    switch(Stage){
     case 1:
      long got=Math.Min(Bytes(Path.Combine(Cache,"downloads")),total);
      // The download covers 2–60%. For example, 51 MiB of a 255 MiB total gives 60×51/255 = 12%.
      if(got<total){target=Math.Max(2,60f*got/total);text="실행환경 받는 중 · "+got/1048576+" / "+total/1048576+" MB";}
      else{target=60+15f*Math.Min(files,Count(Path.Combine(Cache,"payload",OnlinePins699.Bundle)))/files;text="받은 파일을 풀어 놓는 중";}
      break;
     case 2:target=Math.Max(target,77);text="파일이 맞는지 확인하는 중";break;
     case 3:
      // The appearance of this control file under the new app folder marks the app's first launch.
      // The status text changes only once.
      if(File.Exists(Path.Combine(baseDir,"control","install-process.json"))){
       target=97;text="앱을 처음 여는 중";
       if(!launchedShown){launchedShown=true;status.Text="앱이 열렸어요! 앱을 닫으면 설치가 마무리돼요. 이 창은 먼저 닫아도 괜찮아요.";}
      }else{
       // Math.Max keeps the bar from moving backward while the version folder fills from 78%
       // toward 96%.
       target=Math.Max(target,78+18f*Math.Min(files,Count(Path.Combine(baseDir,"versions",OnlinePins699.Bundle)))/files);
       text="앱을 설치하는 중";
      }
      break;
    }
    if(text!=null)step.Text=text;
   }
   // Each tick covers 35% of the remaining gap and snaps once within 0.3. For example, going from
   // 0 toward 60 gives 21, then 34.65.
   if(Math.Abs(target-shown)>0.05f){shown+=(target-shown)*0.35f;if(Math.Abs(target-shown)<0.3f)shown=target;track.Invalidate();}
   if(busy||done)pct.Text=((int)Math.Round(shown))+"%";
  }
  /// <summary>
  /// While busy, closing is cancelled. After the app has launched, the window hides instead, and
  /// Finish either closes it or shows it again.
  /// </summary>
  void GuardClose(object s,FormClosingEventArgs e){if(!busy)return;e.Cancel=true;if(launchedShown){Hide();}else{status.ForeColor=Pink;status.Text="설치 중에는 창을 닫을 수 없어요. 조금만 기다려 주세요.";} }
  /// <summary>
  /// Static field initializers run before the first Ui instance is built, so the constructor's
  /// helpers can use these colors although they are declared last.
  /// </summary>
  static readonly Color Bg=ColorTranslator.FromHtml("#FFF1F7"),Pink=ColorTranslator.FromHtml("#D93279"),Soft=ColorTranslator.FromHtml("#FFD9E8"),Ink=ColorTranslator.FromHtml("#4A2338"),Mute=ColorTranslator.FromHtml("#8C5A72"),Line=ColorTranslator.FromHtml("#F3C4D8");
 }
}
