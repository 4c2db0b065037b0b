namespace App.Droid.Utils.Extensoes_Android_e_Java
{
    /// <summary>
    /// Teclas especiais do teclado numérico; as demais teclas são os dígitos, sem tipo próprio.
    /// </summary>
    public enum TipoTeclaNumerica
    {
        Virgula,
        Backspace
    }
}
