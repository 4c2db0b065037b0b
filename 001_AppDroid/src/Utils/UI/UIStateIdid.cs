/*
 * Sets the UI state kinds (generic error, connection error, empty list) and the two view switcher
 * indexes, normal 0 and empty 1.
 */
namespace App.Droid.Utils.UI
{
    public enum IdentificadoresUIStateTipo
    {
        ErroGenerico,
        ErroDeConexao,
        ListaVazia
    }

    public enum IndiceDoViewSwitcherDeEstadoVazio
    {
        ConteudoNormal,
        ConteudoVazio
    }
}
