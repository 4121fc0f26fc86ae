// The tests' stand-in for Burn: it hosts SetupWPF's bootstrapper application the way Burn does, so a launch runs
// through BootstrapperEngine.Run with this process's real command line. It implements Burn's IBootstrapperEngine
// minimally: Detect, Plan and Apply answer on an engine thread with the BA's Begin/Complete callbacks (success),
// variables come from a dictionary, Log prints, and Quit(code) prints "QUIT <code>" and ends the process with it.
// Every engine call is printed as "ENGINE <call>" for the tests to read.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SetupWPF.Engine;
using BurnEngine = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine;

namespace SetupWPF.LaunchHost
{
    public static class Program
    {
        public static int Main()
        {
            var ba = new BootstrapperEngine();
            StandInEngine.Attach(ba);

            typeof(BootstrapperApplication).GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ba, null);

            Console.WriteLine("RUN RETURNED WITHOUT QUIT");
            return 99;
        }
    }

    public class StandInEngine : IBootstrapperEngine
    {
        private const int MoreData = unchecked((int)0x800700EA);
        private const int NotFound = unchecked((int)0x80070490);

        private readonly IBootstrapperApplication _ba;
        private readonly BlockingCollection<Action> _messages = new BlockingCollection<Action>();

        public readonly Dictionary<string, string> Variables = new Dictionary<string, string>
        {
            { "WixBundleOriginalSource", Environment.GetCommandLineArgs()[0] }
        };

        /// <summary>
        /// Gives the bootstrapper application its Engine, as Burn does before Run.
        /// </summary>
        public static void Attach(BootstrapperApplication ba)
        {
            var engineWrapper = typeof(BurnEngine).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(IBootstrapperEngine) }, null).Invoke(new object[] { new StandInEngine(ba) });
            typeof(BootstrapperApplication).GetProperty("Engine").SetValue(ba, engineWrapper);
        }

        public StandInEngine(IBootstrapperApplication ba)
        {
            _ba = ba;
            new Thread(() => { foreach (var message in _messages.GetConsumingEnumerable()) message(); }) { IsBackground = true }.Start();
        }

        private static void Print(string line)
        {
            Console.WriteLine(line);
            Console.Out.Flush();
        }

        public void Detect(IntPtr hwndParent)
        {
            Print("ENGINE Detect");
            _messages.Add(() => { _ba.OnDetectBegin(false, 0); _ba.OnDetectComplete(0); });
        }

        public void Plan(LaunchAction action)
        {
            Print($"ENGINE Plan {action}");
            _messages.Add(() => { _ba.OnPlanBegin(0); _ba.OnPlanComplete(0); });
        }

        public void Apply(IntPtr hwndParent)
        {
            Print("ENGINE Apply");
            _messages.Add(() => { _ba.OnApplyBegin(); _ba.OnApplyComplete(0, ApplyRestart.None); });
        }

        public void Quit(int exitCode)
        {
            Print($"QUIT {exitCode}");
            Environment.Exit(exitCode);
        }

        public void Log(LogLevel level, string message) => Print($"ENGINE Log {level}: {message}");

        public int GetVariableString(string name, IntPtr value, ref int capacity)
        {
            if (!Variables.TryGetValue(name, out var text))
            {
                return NotFound;
            }

            if (capacity <= text.Length)
            {
                capacity = text.Length + 1;
                return MoreData;
            }

            Marshal.Copy((text + "\0").ToCharArray(), 0, value, text.Length + 1);
            capacity = text.Length;
            return 0;
        }

        public void SetVariableString(string name, IntPtr value) => Variables[name] = Marshal.PtrToStringUni(value);

        public void SetLocalSource(string packageOrContainerId, string payloadId, string path) =>
            Print($"ENGINE SetLocalSource {packageOrContainerId} {payloadId} {path}");

        // Not used by SetupWPF.
        public void GetPackageCount(out int count) => count = 0;
        public int GetVariableNumeric(string name, out long value) { value = 0; return NotFound; }
        public int GetVariableVersion(string name, out long value) { value = 0; return NotFound; }
        public int FormatString(string format, StringBuilder value, ref int capacity) => throw new NotSupportedException();
        public int EscapeString(string str, StringBuilder value, ref int capacity) => throw new NotSupportedException();
        public void EvaluateCondition(string condition, out bool value) => throw new NotSupportedException();
        public void SendEmbeddedError(int errorCode, string message, int uiHint, out int result) => throw new NotSupportedException();
        public void SendEmbeddedProgress(int progressPercentage, int overallPercentage, out int result) => throw new NotSupportedException();
        public void SetUpdate(string localSource, string downloadSource, long size, UpdateHashType hashType, byte[] hash, int hashSize) => throw new NotSupportedException();
        public void SetDownloadSource(string packageOrContainerId, string payloadId, string url, string user, string password) => throw new NotSupportedException();
        public void SetVariableNumeric(string name, long value) => throw new NotSupportedException();
        public void SetVariableVersion(string name, long value) => throw new NotSupportedException();
        public void CloseSplashScreen() { }
        public int Elevate(IntPtr hwndParent) => 0;
        public void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments, int waitForInputIdleTimeout) => throw new NotSupportedException();
    }
}
