/*
 * The listener is told whether the keyboard became visible (true) or hidden (false).
 */
namespace App.Droid.Utils
{
    public interface IMudarVisibilidadeTecladoListener
    {
        void MudouVisibilidade(bool isVisible);
    }
}
