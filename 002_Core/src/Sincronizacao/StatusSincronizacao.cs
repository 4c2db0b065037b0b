namespace Core.Sincronizacao
{
    /// <summary>
    /// Sync outcomes; only Sucesso means success, and the others map to specific user messages.
    /// </summary>
    public enum StatusSincronizacao
    {
        PerdeuAcesso,
        Sucesso,
        ErroConexao,
        ErroLogin,
        EmpresaBloqueada,
        ErroEnvioRegistro,
        ErroBuscaRegistros,
        ErroCadastroConta,
        ErroMultiplosLogins,
        Bloqueado,
        EmailExistente,
        ErroBuscaCaptcha,
        ErroConsultaCnpj,
        BloqueioDeVendasSemEstoque,
        SaldoFlexInsuficiente,
        ErroMensagemDaApi,
        ColaboradorBloqueado,
        PedidoClienteBloqueado,
        LimiteCreditoIndisponivel,
        /// <summary>
        /// The order e-mail went out but some addresses failed; the result is a
        /// ResultadoEnvioEmail listing them in EmailsNaoEnviados.
        /// </summary>
        EnvioDeEmailComErro
    }
}
