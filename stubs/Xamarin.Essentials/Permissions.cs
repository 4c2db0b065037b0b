// Stand-in for Xamarin.Essentials.Permissions: every permission is granted on this host unless the host denies it.
namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4 }

    public static class Permissions
    {
        /// <summary>Permission types the host has denied (by default none).</summary>
        public static HashSet<Type> Negadas { get; } = new HashSet<Type>();

        public abstract class BasePermission { }

        public class LocationWhenInUse : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => Task.FromResult(Negadas.Contains(typeof(TPermission)) ? PermissionStatus.Denied : PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => CheckStatusAsync<TPermission>();
    }
}
