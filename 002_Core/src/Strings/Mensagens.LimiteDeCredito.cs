/*
 * Credit limit dialog texts: titles, labels for available and total limit, and one status text per
 * limit state, such as not applicable, under analysis, rejected or blocked.
 */
namespace Core.Strings
{
    public static partial class Mensagens
    {
        public static class LimiteDeCredito
        {
            public const string TituloPrincipal = "Limites de crédito";
            public const string TituloDialogLimiteCreditoExcedido = "Limite de crédito excedido";
            public const string TituloTrademaster = "Trademaster (Boleto garantido)";
            public const string LabelLimiteDisponivel = "Limite disponível";
            public const string LabelLimiteTotal = "Limite total";
            
            /// <summary>
            /// These six status texts are alternatives; FalhaAoConsultarLimite covers a failed
            /// lookup rather than a limit state.
            /// </summary>
            public const string LimiteNaoAplicavel = "Não aplicável";
            public const string LimiteNaoDefinido = "Não definido";
            public const string LimiteEmAnalise = "Limite em análise";
            public const string LimiteReprovado = "Limite reprovado";
            public const string LimiteBloqueado = "Limite bloqueado";
            public const string FalhaAoConsultarLimite = "Falha ao consultar limite";
        }
    }
}
