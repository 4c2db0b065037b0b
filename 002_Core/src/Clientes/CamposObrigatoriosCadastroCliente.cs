/*
 * Client registration fields that can be made required, with explicit values from 0 to 14, as
 * listed per empresa by IConfiguracoesGateway. CpfCnpjJaCadastrado names a duplicate document
 * check rather than a form field.
 */
namespace Core.Clientes
{
    public enum CamposObrigatoriosCadastroCliente
    {
        CpfCnpj = 0,
        NomeFantasia = 1,
        InscricaoEstadual = 2,
        InformacaoAdicional = 3,
        Cep = 4,
        Endereco = 5,
        Numero = 6,
        Complemento = 7,
        Bairro = 8,
        Cidade = 9,
        Estado = 10,
        CpfCnpjJaCadastrado = 11,
        Segmento = 12,
        Telefone = 13,
        Email = 14
    }
}
