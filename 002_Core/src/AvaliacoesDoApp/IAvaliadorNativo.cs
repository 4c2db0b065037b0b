/*
 * Pairs a check for whether the app can be rated natively with the call that starts the rating.
 */
namespace Core.AvaliacoesDoApp
{
    public interface IAvaliadorNativo
    {
        bool PodeAvaliar();
        void Avaliar();
    }
}
