// Stand-in for the phone's own services that Xamarin.Essentials wraps (its package throws off a
// phone). What would go to another app prints one line; preferences are kept in a file, as a
// phone keeps them across restarts. Settings: PHONE_PREFERENCES (the file's path) and
// PHONE_OFFLINE=1 (no network access).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The app's assembly, handed in by the phone when it starts the app.</summary>
        public static void Init(Assembly appAssembly) => AppAssembly = appAssembly;

        internal static Assembly AppAssembly { get; private set; }
    }

    public static class Preferences
    {
        static string FilePath =>
            Environment.GetEnvironmentVariable("PHONE_PREFERENCES") ?? Path.Combine(Path.GetTempPath(), "phone-preferences.txt");

        static Dictionary<string, string> Load() =>
            File.Exists(FilePath)
                ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '\t' }, 2)).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();

        static void Save(string key, string value)
        {
            var values = Load();
            values[key] = value;
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static string Get(string key, string defaultValue) =>
            Load().TryGetValue(key, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            Load().TryGetValue(key, out var value) ? bool.Parse(value) : defaultValue;

        public static void Set(string key, string value) => Save(key, value);

        public static void Set(string key, bool value) => Save(key, value.ToString());
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine("[abrir] " + uri.OriginalString);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always prints and returns true; the Xamarin.Essentials method returns false when no app
        /// can open the URI.
        /// </summary>
        public static Task<bool> TryOpenAsync(string uri)
        {
            Console.WriteLine("[abrir] " + uri);
            return Task.FromResult(true);
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine("[compartir] " + request.Title + ": " + request.Text);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine("[correo] " + string.Join(", ", message.To) + " | " + message.Subject + " | " + message.Body);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrEmpty(number))
                throw new ArgumentNullException(nameof(number));
            Console.WriteLine("[marcar] " + number);
        }
    }

    public static class VersionTracking
    {
        /// <summary>
        /// Built from the assembly version handed to Platform.Init, three parts such as 1.0.0, and
        /// null before Init. Xamarin.Essentials reads the installed app's version.
        /// </summary>
        public static string CurrentVersion => Platform.AppAssembly?.GetName().Version.ToString(3);
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Microphone : BasePermission
        {
        }

        /// <summary>The phone's user answers: granted.</summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            Console.WriteLine("[permiso] " + typeof(TPermission).Name + ": " + PermissionStatus.Granted);
            return Task.FromResult(PermissionStatus.Granted);
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            Environment.GetEnvironmentVariable("PHONE_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
