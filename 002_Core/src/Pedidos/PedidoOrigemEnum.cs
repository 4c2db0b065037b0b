namespace Core.Pedidos
{
    /// <summary>
    /// Indica a origem do pedido
    /// </summary>
    public enum PedidoOrigemEnum
    {
        Desconhecida = 0,
        Online = 1,
        Android = 2,
        Ios = 3,
        Windows = 4,
        Catalogou = 5,
        CopiadoEntreContas = 6,
        B2B = 7,
        Integracao = 8
    }
}
