using System;
using System.IO;
using Newtonsoft.Json;

namespace SetupWPF.Base.Extensions
{
    public static class Extensions
    {
        public static string ToJson(this object self)
        {
            return JsonConvert.SerializeObject(self);
        }

        public static T DeserializeTo<T>(this string self)
        {
            return JsonConvert.DeserializeObject<T>(self);
        }

        // Copies every file and sub-folder of source into target, overwriting existing files.
        public static void CopyTo(this DirectoryInfo source, DirectoryInfo target)
        {
            Directory.CreateDirectory(target.FullName);

            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }

            foreach (var directory in source.GetDirectories())
            {
                directory.CopyTo(new DirectoryInfo(Path.Combine(target.FullName, directory.Name)));
            }
        }

        public static void SafeInvoke(this EventHandler self, object sender)
        {
            self?.Invoke(sender, EventArgs.Empty);
        }

        // Theme hrefs may come protocol-relative ("//host/path"); make them loadable absolute URIs.
        public static string NormilizeUriProtocol(this string self)
        {
            if (self != null && self.StartsWith("//"))
            {
                return "https:" + self;
            }

            return self;
        }

        public static T With<T>(this T self, Action<T> action)
        {
            action(self);
            return self;
        }
    }
}
