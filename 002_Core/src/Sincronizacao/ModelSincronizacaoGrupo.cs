/*
 * Sync model groups: Outros is 0, then Pedido, Cliente and Produto.
 */
namespace Core.Sincronizacao
{
    public enum ModelSincronizacaoGrupo
    {
        Outros,
        Pedido,
        Cliente,
        Produto
    }
}
