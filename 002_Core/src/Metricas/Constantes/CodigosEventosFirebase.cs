/*
 * Event names sent to the metrics service as plain strings. The top-level names cover account
 * creation, trial form and signup milestones, and login. The nested Tela class holds screen
 * actions. Each value is const, so it is copied into every assembly that uses it, and a change
 * takes effect there only after those assemblies are rebuilt.
 */
namespace Core.Metricas.Constantes
{
    public static class CodigosEventosFirebase
    {
        public const string CriouContaComPerfilCorreto = "criou_conta_perfil_correto";
        public const string InicioFormTrial = "iniciou_form_trial";
        public const string InicioCadastroTrial = "iniciou_cadastro_trial";
        public const string FimCadastroTrial = "concluiu_cadastro_trial";
        public const string Login = "login";

        /// <summary>
        /// Screen events. Several come in pairs that name the same action and differ only by where
        /// it started: the customer list or the customer detail screen.
        /// </summary>
        public static class Tela
        {
            public const string AbriuTelaDetalheItemOrcamento = "abriu_tela_detalhe_item_orcamento";
            public const string AbriuTelaModoVisualizacaoPedido = "abriu_tela_modo_visualizacao_pedido";

            public const string AbriuTitulosPelaListagemClientes = "abriu_titulos_pela_listagem_clientes";
            public const string AbriuTitulosPeloDetalhamentoCliente = "abriu_titulos_pelo_detalhamento_cliente";

            public const string ClicouTituloVencidoListagemClientes = "clicou_titulo_vencido_listagem_clientes";
            public const string ClicouTituloVencidoDetalhamentoCliente = "clicou_titulo_vencido_detalhamento_cliente";

            public const string ClicouTituloAbertoListagemClientes = "clicou_titulo_aberto_listagem_clientes";
            public const string ClicouTituloAbertoDetalhamentoCliente = "clicou_titulo_aberto_detalhamento_cliente";

            public const string ClicouTextoClienteBloqueado = "clicou_texto_cliente_bloqueado";

            public const string ConsultouLimitesDeCredito = "consultou_limites_de_credito";
        }
    }
}
