/*
 * Holds the dialog kinds and button kinds, plus a handler delegate that reports which button was
 * clicked.
 */
using App.Droid.Utils.UI;

namespace App.Droid.Utils
{
    public enum TipoDialog
    {
        Ok,
        SimNao,
        Progresso
    }

    public enum TipoBotao
    {
        Sim,
        Nao,
        Ok
    }

    public delegate void BotaoClicadoHandler(TipoBotao botao);
}
