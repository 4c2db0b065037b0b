namespace App.Droid.Clientes
{
    /// <summary>
    /// Mode sent in the "modoEdicao" intent extra (as int) to the edit screens. EdicaoContato
    /// reads 4 (also its default when the extra is missing) as creating a new record.
    /// </summary>
    public enum EnumModoEdicao
    {
        Cadastro = 4
    }
}
