using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Payloads;
using SetupWPF.Properties;

namespace SetupWPF.Tests
{
    /// <summary>
    /// Base of the localization, payload, error, analytics, device and validator tests: saves the program's registry keys
    /// (HKU BraredexPlay tree, HKCU install key), Localizer.Language, Payload, RelevantBundle and the culture, and puts
    /// them back; deletes the temp folders it hands out.
    /// </summary>
    public abstract class SavedProgramState : IDisposable
    {
        // Started first: its settings point the program at it.
        private readonly ApiStub.ApiStubServer _stub = TestEnvironment.Stub;
        private readonly SavedRegistryTree[] _registry =
        {
            new SavedRegistryTree(Registry.Users, Resources.RegistryUsersDefaultBraredexPlayKey),
            new SavedRegistryTree(Registry.CurrentUser, Resources.RegistryInstallKey)
        };
        private readonly Language _language = Localizer.Language;
        private readonly string _payload = Payload.RawPayload();
        private readonly bool _firstLaunch = Payload.FirstUniqueLaunchWithCurrentAd;
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly object _bundle = App.Get<AppVersionManager>().RelevantBundle;
        private readonly List<string> _folders = new List<string>();

        // Each test starts without install data (saved above, put back in Dispose).
        protected SavedProgramState()
        {
            Registry.Users.DeleteSubKeyTree(Resources.RegistryUsersDefaultKey, false);
        }

        protected string NewFolder(string name)
        {
            var folder = TestEnvironment.NewTempFolder(name);
            _folders.Add(folder);
            return folder;
        }

        // A local URL nothing listens on.
        protected static string ClosedPortUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}";
        }

        protected static void SetInstallValue(string name, object value)
        {
            using (var key = Registry.Users.CreateSubKey(Resources.RegistryUsersDefaultKey))
            {
                key.SetValue(name, value);
            }
        }

        // An install of the given version in a non-empty folder, as AppVersionManager sees it.
        protected void SetInstalledVersion(string version, string buildVersion)
        {
            var folder = NewFolder("installed");
            File.WriteAllText(Path.Combine(folder, "app.txt"), "x");
            SetInstallValue(Resources.RegistryInstallFolderKey, folder);
            SetInstallValue(Resources.RegistryInstalledVersionKey, version);
            SetInstallValue(Resources.RegistryInstalledBuildVersionKey, buildVersion);
        }

        public virtual void Dispose()
        {
            foreach (var saved in _registry)
            {
                saved.Restore();
            }

            Localizer.Language = _language;
            Payload.Load(_payload);
            Payload.FirstUniqueLaunchWithCurrentAd = _firstLaunch;
            Thread.CurrentThread.CurrentCulture = _culture;
            App.Get<AppVersionManager>().RelevantBundle = (Model.Install.Update.AppVersionInfoDto)_bundle;
            foreach (var folder in _folders.Where(Directory.Exists))
            {
                Directory.Delete(folder, true);
            }
        }

        private sealed class SavedRegistryTree
        {
            private readonly RegistryKey _root;
            private readonly string _path;
            private readonly string _firstMissing;
            private readonly Node _saved;

            private class Node
            {
                public readonly List<Tuple<string, object, RegistryValueKind>> Values = new List<Tuple<string, object, RegistryValueKind>>();
                public readonly Dictionary<string, Node> Keys = new Dictionary<string, Node>();
            }

            public SavedRegistryTree(RegistryKey root, string path)
            {
                _root = root;
                _path = path;
                using (var key = root.OpenSubKey(path))
                {
                    _saved = key == null ? null : Save(key);
                }

                var parts = path.Split('\\');
                for (var i = 1; _saved == null && _firstMissing == null; i++)
                {
                    var ancestor = string.Join("\\", parts.Take(i));
                    using (var key = root.OpenSubKey(ancestor))
                    {
                        _firstMissing = key == null ? ancestor : null;
                    }
                }
            }

            public void Restore()
            {
                _root.DeleteSubKeyTree(_saved == null ? _firstMissing : _path, false);
                if (_saved != null)
                {
                    using (var key = _root.CreateSubKey(_path))
                    {
                        Restore(key, _saved);
                    }
                }
            }

            private static Node Save(RegistryKey key)
            {
                var node = new Node();
                foreach (var name in key.GetValueNames())
                {
                    node.Values.Add(Tuple.Create(name, key.GetValue(name), key.GetValueKind(name)));
                }

                foreach (var name in key.GetSubKeyNames())
                {
                    using (var sub = key.OpenSubKey(name))
                    {
                        node.Keys[name] = Save(sub);
                    }
                }

                return node;
            }

            private static void Restore(RegistryKey key, Node node)
            {
                foreach (var value in node.Values)
                {
                    key.SetValue(value.Item1, value.Item2, value.Item3);
                }

                foreach (var sub in node.Keys)
                {
                    using (var subKey = key.CreateSubKey(sub.Key))
                    {
                        Restore(subKey, sub.Value);
                    }
                }
            }
        }
    }
}
