// Stand-in for Plugin.Permissions: it keeps the permission results that activities hand on.
using System.Collections.Generic;
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        readonly Dictionary<string, Permission> _results = new Dictionary<string, Permission>();

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            for (int i = 0; i < permissions.Length; i++)
                _results[permissions[i]] = grantResults[i];
        }

        /// <summary>
        /// The last result Android reported for the permission, or null when none was.
        /// </summary>
        public Permission? GetResult(string permission) => _results.TryGetValue(permission, out var result) ? result : (Permission?)null;
    }
}
