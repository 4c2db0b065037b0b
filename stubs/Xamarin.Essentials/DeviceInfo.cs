// Stand-in for Xamarin.Essentials.DeviceInfo and DevicePlatform: the host is an Android phone.
namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string nome;

        DevicePlatform(string nome) => this.nome = nome;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => nome == other.nome;
        public override bool Equals(object obj) => obj is DevicePlatform outro && Equals(outro);
        public override int GetHashCode() => nome?.GetHashCode() ?? 0;
        public override string ToString() => nome;
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
