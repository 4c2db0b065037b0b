using System.ComponentModel;

namespace Core.Pedidos
{
    /// <summary>
    /// Description attributes give the display label; Online has none.
    /// </summary>
    public enum FiltroPedidos
    {
        [Description("TODOS")]
        Todos,
        Online,
        [Description("NÃO ENVIADO")]
        Offline
    }
}
