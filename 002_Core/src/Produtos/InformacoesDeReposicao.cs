/*
 * Pairs a message with a flag telling whether it should be shown; plain public fields, no logic.
 */
namespace Core.Produtos
{
    public class InformacoesDeReposicao
    {
        public string Mensagem;
        public bool Exibir;
    }
}
