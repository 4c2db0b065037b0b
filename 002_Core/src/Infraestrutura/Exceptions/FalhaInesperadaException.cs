/*
 * Exception for failures that should not happen, with message constants to pass in as its text.
 * Several constants carry {0} and {1} placeholders, which must be filled with string.Format before
 * use, because the constructors pass the text through unchanged. FalhaAoInvocarMetodoDaClasse, for
 * example, takes the method name first and then the class name.
 */
using System;

namespace Core.Infraestrutura.Exceptions
{
    public class FalhaInesperadaException : Exception
    {
        public const string FalhaAoObterDadosAtualizadosDoItem = "Falha ao obter dados atualizados do item na edição do item do pedido.";
        public const string ActivityJaFoiFinalizada = "A activity \"{0}\" já foi finalizada. A activity  \"{1}\" está ativa.";
        public const string FalhaAoAdicionarNoPedidoItensComQuantidadeDefinida = "Falha ao adicionar no pedido itens com quantidade definida.";
        public const string FalhaAoExibirResultadoBloqueioDeVendaSemEstoque = "Falha ao exibir o resultado do bloqueio de venda sem estoque. Tela: {0}";
        public const string FalhaAoSalvarPedidoComPoliticaQueNaoExiste = "Falha ao salvar o pedido {0} com a política {1} que não existe";
        public const string FalhaAoBuscarAImagemDoProduto = "Falha ao buscar a imagem do produto. Imagens carregadas: {0}; Código do produto: {1}; Código da representada: {2}";
        public const string FalhaAoInvocarMetodoDaClasse = "Falha ao chamar o método {0} da classe {1}";

        public FalhaInesperadaException(string mensagem) : base(mensagem) { }

        public FalhaInesperadaException(string mensagem, Exception excecao) : base(mensagem, excecao) { }
    }
}
