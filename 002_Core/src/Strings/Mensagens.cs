/*
 * Customer form and customer-status texts: field labels, section headings, blocked-customer
 * warnings, duplicate-document and tax-authority connection messages, open or overdue title flags
 * and the SUFRAMA note. Only the Clientes class is declared in this part of Mensagens.
 */
namespace Core.Strings
{
    public static partial class Mensagens
    {
        public static class Clientes
        {
            public const string NovoCliente = "Novo cliente";

            public const string RazaoSocial = "Razão Social";

            public const string NomeFantasia = "Nome Fantasia";

            public const string Nome = "Nome";

            public const string Apelido = "Apelido";

            public const string Telefone = "Telefone";

            /// <summary>
            /// Title for blocked-customer dialogs; the two Aviso texts below cover sending an order
            /// and selecting the customer for quotes.
            /// </summary>
            public const string TituloClienteBloqueado = "Cliente bloqueado";

            /// <summary>
            /// Ends with a space so the blocking reason can follow it.
            /// </summary>
            public const string LabelMotivoBloqueio = "Motivo: ";

            public const string AvisoEnviarPedidoClienteBloqueado = "Não foi possível enviar o pedido pois o cliente está bloqueado.";

            public const string AvisoSelecionarClienteBloqueado = "Não será possível criar orçamentos para este cliente enquanto ele estiver bloqueado.";

            /// <summary>
            /// Composite format string with one {0} slot, so it needs formatting with one argument
            /// before display; shown raw, the braces appear literally.
            /// </summary>
            public const string DocumentoJaCadastrado = "Este documento já está cadastrado no sistema para: {0}";

            public const string FalhaConexaoReceitaFederal = "Ocorreu uma falha na conexão com a Receita Federal. Tente novamente mais tarde ou cadastre os campos do cliente manualmente.";

            public const string PossuiTitulosAbertos = "Possui títulos abertos";

            public const string PossuiTitulosVencidos = "Possui títulos vencidos";

            /// <summary>
            /// Section headings start here; the address and field labels that follow are individual
            /// captions.
            /// </summary>
            public const string SectionContatoPrincipal = "Contato principal";

            public const string SectionRelacionamento = "Relacionamento";

            public const string SectionInformacoesCliente = "Informações do cliente";

            public const string SectionInformacoesDeContato = "Informações de contato";

            public const string SectionInformacoesAdicionais = "Informações adicionais";

            public const string CEP = "CEP";

            public const string EnderecoPrincipal = "Endereço principal";

            public const string EnderecosAdicionais = "Endereços adicionais";

            public const string Endereco = "Endereço";

            public const string Numero = "Número";

            public const string Complemento = "Complemento";

            public const string Bairro = "Bairro";

            public const string Cidade = "Cidade";

            public const string Email = "E-mail";

            /// <summary>
            /// Estado, Exceção Fiscal, Segmento and Rede each have a matching Selecione prompt for
            /// an empty choice.
            /// </summary>
            public const string SelecioneUmEstado = "Selecione um estado";

            public const string Estado = "Estado";

            public const string InscricaoEstadual = "Inscrição Estadual";

            public const string ExcecaoFiscal = "Exceção Fiscal";

            public const string SelecioneUmaExcecaoFiscal = "Selecione uma Exceção Fiscal";

            public const string Segmento = "Segmento";

            public const string SelecioneUmSegmento = "Selecione um Segmento";

            public const string Rede = "Rede";

            public const string SelecioneUmaRede = "Selecione uma Rede";

            public const string Suframa = "SUFRAMA";

            /// <summary>
            /// User-facing note only; nothing here zeroes the IPI for SUFRAMA customers.
            /// </summary>
            public const string InformacaoSuframaPreenchidoIpiZerado = "Clientes com o campo SUFRAMA preenchido terão o IPI zerado em seus pedidos.";
        }

    }
}
