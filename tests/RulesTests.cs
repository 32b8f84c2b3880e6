/*
 * Checks the quoting, argument, archive-name, path and message rules of three installer programs
 * by invoking their non-public static methods, then runs the installer core as a child process to
 * check its exit code and stderr. Call finds the method by name and unwraps reflection's wrapper
 * exception. Refused builds on Call and compares the exception message exactly, so the message
 * works as the rule's error code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// The rules are private to each program, so they are reached by reflection.
public class RulesTests {
 static object Call(Type t, string name, params object[] args) {
  // Only non-public static methods are searched. Rethrowing the inner exception lets Assert.Throws
  // see InvalidDataException itself rather than TargetInvocationException.
  try { return t.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args); }
  catch (TargetInvocationException e) { throw e.InnerException; }
 }
 static void Refused(Type t, string name, object arg, string message) =>
  Assert.Equal(message, Assert.Throws<InvalidDataException>(() => Call(t, name, arg)).Message);

 [Fact]
 public void QuotingFollowsWindowsArgvRulesInAllThree() {
  foreach (var t in new[] { typeof(SingleSetup699), typeof(Bootstrap699), typeof(OnlineBootstrap699) }) {
   Assert.Equal("\"word\"", Call(t, "Quote", "word"));
   // Input a\"b: the backslash before a quote is doubled and the quote gets its own escaping
   // backslash, giving "a\\\"b".
   Assert.Equal("\"a\\\\\\\"b\"", Call(t, "Quote", "a\\\"b"));
   // The backslash inside the path stays single, but the trailing one is doubled because it would
   // otherwise escape the closing quote.
   Assert.Equal("\"C:\\d\\\\\"", Call(t, "Quote", "C:\\d\\"));
   Assert.Equal("\"\"", Call(t, "Quote", ""));
   // A newline cannot be represented in a quoted argument, so it is refused, not escaped.
   Assert.Throws<InvalidDataException>(() => Call(t, "Quote", "a\nb"));
  }
 }

 [Fact]
 public void InstallerCoreArgumentRules() {
  var t = typeof(Bootstrap699);
  // The cast to object passes the array as the one argument instead of letting params spread its
  // elements.
  Call(t, "ValidateArgs", (object)new string[0]);
  Call(t, "ValidateArgs", (object)new[] { "--check" });
  Call(t, "ValidateArgs", (object)new[] { "--payload", "P", "--inspect-ui" });
  Call(t, "ValidateArgs", (object)new[] { "--install", "--base", "B", "--data", "D", "--sender", "S", "--broadcaster", "H" });
  Refused(t, "ValidateArgs", new[] { "--check", "--check" }, "duplicate_arg");
  Refused(t, "ValidateArgs", new[] { "--create-shortcut" }, "unknown_arg");
  Refused(t, "ValidateArgs", new[] { "--payload" }, "missing_arg");
  // A partial install path set is refused. The full set of four named paths in the previous call
  // is accepted.
  Refused(t, "ValidateArgs", new[] { "--install", "--base", "B" }, "install_paths_pair_required");
 }

 [Fact]
 public void OnlineInstallerArgumentRules() {
  var t = typeof(OnlineBootstrap699);
  Call(t, "ValidateArgs", (object)new string[0]);
  Call(t, "ValidateArgs", (object)new[] { "--prepare-only" });
  Call(t, "ValidateArgs", (object)new[] { "--install" });
  Call(t, "ValidateArgs", (object)new[] { "--install", "--base", "B", "--data", "D", "--sender", "S", "--broadcaster", "H" });
  // --install is accepted alone or with all four paths, but not with --prepare-only or a partial
  // set. A path option without --install fails with the general "args" code.
  Refused(t, "ValidateArgs", new[] { "--install", "--prepare-only" }, "explicit_install_paths");
  Refused(t, "ValidateArgs", new[] { "--install", "--base", "X" }, "explicit_install_paths");
  Refused(t, "ValidateArgs", new[] { "--base", "X" }, "args");
  Refused(t, "ValidateArgs", new[] { "--install", "--install" }, "duplicate_arg");
  Refused(t, "ValidateArgs", new[] { "--check" }, "unknown_arg");
  Refused(t, "ValidateArgs", new[] { "--install", "--base" }, "missing_arg");
 }

 [Fact]
 public void ArchiveMemberNames() {
  foreach (var (t, message) in new[] { (typeof(SingleSetup699), "package_path"), (typeof(OnlineBootstrap699), "archive_path") }) {
   // Rejected names cover empty, rooted, backslash, drive colon, empty segment, dot segments and
   // segments ending in a dot or space.
   foreach (var bad in new[] { "", "/x", "a\\b", "c:x", "a//b", "./a", "a/../b", "a./b", "a /b" }) Refused(t, "Rel", bad, message);
   Assert.Equal("dir/file.txt", Call(t, "Rel", "dir/file.txt"));
  }
  // Trailing slashes split the two programs: one refuses them, the other strips them to the
  // directory name.
  Refused(typeof(SingleSetup699), "Rel", "dir/", "package_path");
  Assert.Equal("dir", Call(typeof(OnlineBootstrap699), "Rel", "dir/"));
 }

 [Fact]
 public void FriendlyMessages() {
  var ui = typeof(OnlineBootstrap699).GetNestedType("Ui", BindingFlags.NonPublic);
  Assert.Equal("실행환경을 내려받지 못했어요. 인터넷 연결을 확인해 주세요. (seed_size)", Call(ui, "Friendly", "seed_size"));
  Assert.Equal("디스크 빈 공간이 2GB 이상 필요해요.", Call(ui, "Friendly", "need_2_GiB_free"));
  Assert.Equal("받은 파일 확인에 실패했어요. 파일이 바뀌었을 수 있어 설치를 멈췄어요. (file_hash:README.txt)", Call(ui, "Friendly", "file_hash:README.txt"));
  // An unmapped code comes back unchanged, while mapped codes may carry the code or its suffix in
  // parentheses.
  Assert.Equal("bundle_pin", Call(ui, "Friendly", "bundle_pin"));
 }

 [Fact]
 public void PathsWithoutADriveLetterAreRefused() {
  foreach (var (t, message) in new[] { (typeof(SingleSetup699), "absolute_local_path"), (typeof(Bootstrap699), "absolute_local_path"), (typeof(OnlineBootstrap699), "local_absolute_path") })
   foreach (var p in new[] { "/tmp/setup", "\\\\server\\share\\setup", "setup\\package" }) Refused(t, "Safe", p, message);
 }

 static (int code, string err) RunInstallerCore(string arg) {
  string exe = typeof(Bootstrap699).Assembly.Location;
  // Under Mono the assembly is started through the mono executable with its path as the first
  // argument.
  bool mono = Type.GetType("Mono.Runtime") != null;
  var psi = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + arg) { UseShellExecute = false, RedirectStandardError = true };
  // Reading stderr to the end before WaitForExit keeps a full pipe buffer from blocking both
  // processes.
  using (var p = Process.Start(psi)) { string err = p.StandardError.ReadToEnd(); p.WaitForExit(); return (p.ExitCode, err); }
 }

 [Fact]
 public void InstallerCoreReportsFailureOnStderr() {
  var (code, err) = RunInstallerCore("--check");
  Assert.Equal(17, code);
  Assert.Matches(new Regex(@"^\w+Exception:\S.*\r?\n$"), err);
  (code, err) = RunInstallerCore("--install");
  Assert.Equal(17, code);
  // Both failures exit with 17. --install alone reports a one-line JSON object ending in a bare LF
  // instead.
  Assert.Matches(new Regex("^\\{\"error\":\"\\w+\",\"message\":\".+\",\"downgrade_evidence_written\":false\\}\\n$"), err);
 }
}
