// Stand-in for Xamarin.Essentials' Permissions: asks the current activity for Android permissions and completes when
// its OnRequestPermissionsResult hands the answer back through Platform.OnRequestPermissionsResult.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3
    }

    public static class Permissions
    {
        static readonly HashSet<string> Granted = new HashSet<string>();
        static readonly Dictionary<int, TaskCompletionSource<PermissionStatus>> Pending = new Dictionary<int, TaskCompletionSource<PermissionStatus>>();
        static int _nextRequestCode = 1000;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new() => new TPermission().RequestAsync();

        /// <summary>A permission: the Android permissions it needs, granted once the user allowed them.</summary>
        public abstract class BasePermission
        {
            public abstract string[] RequiredPermissions { get; }

            public Task<PermissionStatus> CheckStatusAsync()
            {
                lock (Granted)
                {
                    // The stub answers from the grants this process has recorded in Granted, so a
                    // permission reads Denied until a request here grants it. The real Android
                    // check asks the system through CheckSelfPermission each time, and it throws
                    // when the manifest does not declare the permission.
                    return Task.FromResult(RequiredPermissions.All(Granted.Contains) ? PermissionStatus.Granted : PermissionStatus.Denied);
                }
            }

            public async Task<PermissionStatus> RequestAsync()
            {
                if (await CheckStatusAsync() == PermissionStatus.Granted)
                {
                    return PermissionStatus.Granted;
                }
                var activity = Platform.CurrentActivity ?? throw new InvalidOperationException("Call Xamarin.Essentials.Platform.Init first.");
                var request = new TaskCompletionSource<PermissionStatus>(TaskCreationOptions.RunContinuationsAsynchronously);
                var code = Interlocked.Increment(ref _nextRequestCode);
                lock (Pending)
                {
                    Pending[code] = request;
                }
                activity.RequestPermissions(RequiredPermissions, code);
                return await request.Task;
            }
        }

        public class Camera : BasePermission
        {
            public override string[] RequiredPermissions => new[] { "android.permission.CAMERA" };
        }

        internal static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            lock (Granted)
            {
                for (var i = 0; i < permissions.Length; i++)
                {
                    if (grantResults[i] == Permission.Granted)
                    {
                        Granted.Add(permissions[i]);
                    }
                }
            }
            TaskCompletionSource<PermissionStatus> request;
            lock (Pending)
            {
                if (!Pending.Remove(requestCode, out request))
                {
                    return;
                }
            }
            request.TrySetResult(grantResults.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }
    }
}
