/*
 * Returns a copy of the screen model with EhPessoaJuridica recomputed from a person type, keeping
 * every other value.
 */
using Core.Clientes.NovaEdicaoCliente.Models;

namespace Core.Clientes.NovaEdicaoCliente
{
    public static class ModeloEdicaoClienteExtesions
    {
        public static ModeloEdicaoCliente AtualizarEhPessoaJuridica(this ModeloEdicaoCliente modelo, TipoPessoa tipoPessoa)
        {
            return modelo with { EhPessoaJuridica = tipoPessoa == TipoPessoa.J};
        }
    }
}
