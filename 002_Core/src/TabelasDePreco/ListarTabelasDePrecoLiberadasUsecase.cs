/*
 * Lists the active price tables a client may use in a represented company. Link IDs come from the
 * client's links first, and from the collaborator's links only when the client has none. The
 * active tables are then narrowed to those IDs, or returned whole when neither source has links.
 * The link IDs are materialized, but the filtered result is a lazy Where, so filtering runs when
 * the caller enumerates it.
 */
using Core.Clientes;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Core.TabelasDePreco
{
    public class ListarTabelasDePrecoLiberadasUsecase
    {
        private readonly IClienteTabelaPrecoGateway _clienteTabelaPrecoGateway;
        private readonly ITabelaPrecoGateway _tabelaPrecoGateway;
        private readonly Colaboradores.IColaboradorTabelaPrecoGateway _colaboradorTabelaPrecoGateway;

        public ListarTabelasDePrecoLiberadasUsecase(
            IClienteTabelaPrecoGateway clienteTabelaPrecoGateway,
            ITabelaPrecoGateway tabelaPrecoGateway,
            Colaboradores.IColaboradorTabelaPrecoGateway colaboradorTabelaPrecoGateway)
        {
            _clienteTabelaPrecoGateway = clienteTabelaPrecoGateway;
            _tabelaPrecoGateway = tabelaPrecoGateway;
            _colaboradorTabelaPrecoGateway = colaboradorTabelaPrecoGateway;
        }

        public IEnumerable<ITabelaPreco> Executar(int clienteID, int representadaID)
        {
            var tabelasAtivas = _tabelaPrecoGateway.BuscarAtivas(representadaID);
            var idsDosVinculos = ObterIdsDosVinculosComATabela(clienteID, representadaID).ToList();

            // Não há necessidade de continuar a checagem para tentar encontrar os ids dos vínculos do colaborador
            // Se os ids já estão preenchidos, porque os da tabela de cliente já foram encontrados
            // Quando isso acontecer, o método ObterIdsDosVinculosComATabela já retornará somente os dados da tabela do cliente

            if (idsDosVinculos.Any())
            {
                // Tables whose ID matches no link are dropped. The default table with ID 0 stays
                // only when a link maps to 0.
                return tabelasAtivas.Where(tabela => idsDosVinculos.Contains(tabela.ID));
            }

            return tabelasAtivas;
        }

        private IEnumerable<int> ObterIdsDosVinculosComATabela(int clienteID, int representadaID)
        {
            var idsDosVinculosDoCliente = ObterIdsDosVinculosDoCliente(clienteID, representadaID).ToList();
            if (idsDosVinculosDoCliente.Any())
            {
                return idsDosVinculosDoCliente;
            }
            else
            {
                // Reached only when the client has no links, so client links take precedence over
                // collaborator links.
                var idsDosVinculosDoColaborador = ObterIdsDosVinculosDoColaborador(representadaID).ToList();
                if (idsDosVinculosDoColaborador.Any())
                {
                    return idsDosVinculosDoColaborador;
                }
            }

            // An empty list means no narrowing, so Executar returns every active table.
            return new List<int>();
        }

        private IEnumerable<int> ObterIdsDosVinculosDoCliente(int clienteID, int representadaID)
        {
            var vinculosDoCliente = _clienteTabelaPrecoGateway.Buscar(clienteID, representadaID);

            // A link with no table ID becomes 0 here, which matches the default table's ID in
            // TabelaPreco.
            return vinculosDoCliente.Select(clienteTabela => clienteTabela.TabelaPrecoID.GetValueOrDefault());
        }

        private IEnumerable<int> ObterIdsDosVinculosDoColaborador(int representadaID)
        {
            var vinculosDoColaborador = _colaboradorTabelaPrecoGateway.Buscar(representadaID);

            return vinculosDoColaborador.Select(colaboradorTabela => colaboradorTabela.TabelaID.GetValueOrDefault());
        }
    }
}
