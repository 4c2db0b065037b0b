/*
 * Platforms the app can tell apart; Indeterminada is value 0, so it is the default.
 */
namespace Core.Infraestrutura.Utils
{
    public enum Plataforma
    {
        Indeterminada,
        Android,
        iOS,
        WindowsPhone,
        Windows,
        Mac
    }
}
