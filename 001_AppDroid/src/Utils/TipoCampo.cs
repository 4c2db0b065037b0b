/*
 * Field kinds valued zero to three in declaration order; Texto is the default.
 */
namespace App.Droid.Utils
{
    public enum TipoCampo
    {
        Texto,
        TextoLongo,
        Email,
        Numerico
    }
}
