/*
 * Records the result of a person-type filter check and, when shown, turns each configured type
 * code into a name with TipoDePessoa.ObterNome under the "nomes" key.
 */
using Core.PoliticasComerciais.Gateway;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class TipoDePessoaDoClienteAvaliado : FiltroAvaliado
    {
        public const string Nomes = "nomes";
        private readonly HashSet<string> _tiposDePessoaDoCliente;

        public TipoDePessoaDoClienteAvaliado(Filtro filtro, bool satisfeito, HashSet<string> tiposDePessoaDoCliente)
           : base(filtro, satisfeito, false)
        {
            _tiposDePessoaDoCliente = tiposDePessoaDoCliente;
        }

        public override IDictionary<string, object> Apresentar()
        {
            return new Dictionary<string, object>
            {
                [Nomes] = _tiposDePessoaDoCliente.Select(p => TipoDePessoa.ObterNome(p))
            };
        }
    }
}
