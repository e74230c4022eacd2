// Stand-in for Xamarin.Essentials (no registry here serves it): secure storage kept in a file under
// the user's local application data, permissions asked on the text shell, and the device's info.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Text;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        /// <summary>
        /// Values sit in a plain text file under the user's local application data, one key=value
        /// line each, with the value URI-escaped; Xamarin.Essentials instead keeps them encrypted
        /// in the platform's Keystore or Keychain.
        /// </summary>
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PowerFrail", "securestorage");

        static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]))
            : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            string value;
            return Task.FromResult(Read().TryGetValue(key, out value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            var values = Read();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // A null value is stored as an empty string here, where Xamarin.Essentials throws
            // ArgumentNullException.
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? "")));
            return Task.CompletedTask;
        }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        /// <summary>The answers given on each phone (platform) so far.</summary>
        static readonly ConditionalWeakTable<FormsApplication, Dictionary<Type, PermissionStatus>> answers =
            new ConditionalWeakTable<FormsApplication, Dictionary<Type, PermissionStatus>>();

        public abstract class BasePermission { }
        public class StorageWrite : BasePermission { }
        public class Photos : BasePermission { }
        public class Camera : BasePermission { }
        public class Microphone : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            PermissionStatus status;
            return Task.FromResult(answers.GetOrCreateValue(FormsApplication.Current).TryGetValue(typeof(TPermission), out status) ? status : PermissionStatus.Unknown);
        }

        public static async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            var status = await CheckStatusAsync<TPermission>();
            if (status == PermissionStatus.Granted)
                return status;
            // The question goes to the text shell and the answer is remembered per
            // FormsApplication, instead of the operating system's permission prompt.
            var answer = await FormsApplication.Current.Ask(Question.Sheet("Permission", null, null, new[] { "Allow", "Deny" },
                "PowerFrail asks for the permission " + typeof(TPermission).Name));
            status = answer == "Allow" ? PermissionStatus.Granted : PermissionStatus.Denied;
            answers.GetOrCreateValue(FormsApplication.Current)[typeof(TPermission)] = status;
            return status;
        }
    }

    public struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
        public override string ToString() => name;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed values, where Xamarin.Essentials reports the running device's platform and OS
        /// version.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version { get; } = new Version(13, 0);
    }
}
