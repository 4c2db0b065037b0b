/*
 * Order steps numbered 2 to 5; default(EtapaPedido) is 0 and matches no member.
 */
namespace Core.Pedidos
{
    public enum EtapaPedido
    {
        PedidoIdentificado = 2, 
        ProdutoAdicionado = 3,  
        InformacoesComplementaresCadastradas = 4,   
        PedidoConcluido = 5 
    }
}
