/*
 * News store: unread count, marking news as read, and the news page URL.
 */
namespace Core.Novidades
{
    public interface INovidadeGateway
    {
        int ObterTotalNaoLido();
        void MarcarComoLidas();
        string ObterUrl();
    }
}
