namespace Core.Pedidos.CamposCustom
{
    /// <summary>
    /// Type of a custom field as stored in CampoCustom.Tipo (the number in text); the values are
    /// those of TiposCamposCustomEdicaoPedidoEnum.
    /// </summary>
    public enum TipoCampoCustom
    {
        Texto = (int)TiposCamposCustomEdicaoPedidoEnum.CampoTexto,
        CampoLista = (int)TiposCamposCustomEdicaoPedidoEnum.CampoLista
    }
}
