/*
 * Lists the payment conditions a client may use under a supplier. When the client ID is positive
 * and the plan grants per-client conditions, the client's linked conditions are returned if there
 * are any. Otherwise, including when the plan lacks the feature or the client has no links, every
 * non-deleted condition of the supplier and of representada_id 0 is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Utils;
using Core.Administrativo;

namespace Core.CondicoesDePagamento
{
    public class ObterCondicoesPagamentoAcessiveisAoClienteUsecase
    {
        private ICondicaoPagamentoGateway condicaoPagamentoGateway;
        private string plano;

        public ObterCondicoesPagamentoAcessiveisAoClienteUsecase(ICondicaoPagamentoGateway condicaoPagamentoGateway, string plano)
        {
            this.condicaoPagamentoGateway = condicaoPagamentoGateway;
            this.plano = plano;
        }

        public virtual IEnumerable<ICondicaoPagamento> Executar(int representadaID, int clienteID)
        {
            if (clienteID > 0 && TemAcessoAoRecurso())
            {
                // Materialized so that Any does not run the query a second time before the list is
                // returned.
                var condicoesDePagamentoVinculadas = condicaoPagamentoGateway.BuscarCondicoesDePagamentoVinculadasAoCliente(representadaID, clienteID).ToList();

                if (condicoesDePagamentoVinculadas.Any())
                    return condicoesDePagamentoVinculadas;
            }

            return condicaoPagamentoGateway.BuscarCondicoesDePagamentoParaRepresentada(representadaID);
        }

        public virtual int BuscarQuantidadeDeCondicoesDaConta(int representadaID)
        {
            return condicaoPagamentoGateway.BuscarQuantidadeCondicoesDePagamentoParaRepresentada(representadaID);
        }

        private bool TemAcessoAoRecurso()
        {
            PermissaoEntity permissaoEntity = new PermissaoEntity(plano);
            return permissaoEntity.CondicaoPagamentoPorCliente;
        }
    }
}
