/*
 * An immutable screen model that pairs the customer form state with flags for person type, access
 * to the ST configuration beta and which fields are required or validated.
 */
using Core.Clientes.NovaEdicaoCliente.Models;

namespace Core.Clientes.NovaEdicaoCliente
{
    /// <summary>
    /// EdicaoClienteService fills this positional record by position, so changing the parameter
    /// order changes which flag means what. Use with-expressions to change a single value.
    /// </summary>
    public record ModeloEdicaoCliente(
        EdicaoClienteFormState FormState,
        bool EhPessoaJuridica,
        bool TemAcessoAoRecursoBetaConfiguracaoSt,
        bool CpfCnpjDeveSerObrigatorio,
        bool NomeFantasiaDeveSerObrigatorio,
        bool InscricaoEstadualDeveSerObrigatorio,
        bool SegmentoClienteDeveSerObrigatorio,
        bool CepDeveSerObrigatorio,
        bool RuaDeveSerObrigatoria,
        bool NumeroDeveSerObrigatorio,
        bool ComplementoDeveSerObrigatorio,
        bool BairroDeveSerObrigatorio,
        bool CidadeDeveSerObrigatorio,
        bool EstadoDeveSerObrigatorio,
        bool InformacoesAdicionaisDeveSerObrigatorio,
        bool DeveValidarCpfCnpjJaCadastrado,
        bool DeveValidarEmail,
        bool DeveValidarTelefone);
}
