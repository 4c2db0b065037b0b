/*
 * Holds one application-wide device context in a static, settable property.
 */
namespace Core.Infraestrutura.Utils
{
    public static class ApplicationEnvironment
    {
        public static IDeviceContext DeviceContext { get; set; }
    }
}
