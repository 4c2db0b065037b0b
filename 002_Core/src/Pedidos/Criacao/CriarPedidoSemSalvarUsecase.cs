/*
 * Builds a new, unsaved Pedido filled with defaults from local SQLite gateways and the current
 * session. Executar chains three extension steps in a fixed order. First come the default
 * represented company, its profitability settings and the current commercial policies. Next comes
 * the first payment method if none is set, and last the creator ID from the session. Nothing is
 * persisted here; CriarPedidoUsecase saves the result.
 */
using Core.FormasDePagamento;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Rentabilidade;
using Core.PoliticasComerciais.Factories;
using Core.Representadas;

namespace Core.Pedidos.Criacao
{
    public static class CriarPedidoSemSalvarUsecase
    {
        public static Pedido Executar()
        {
            return new Pedido()
                .ComRepresentadaAcessivel()
                .ComFormaDePagamento()
                .ComCriadorId();
        }

        private static Pedido ComRepresentadaAcessivel(this Pedido @this)
        {
            var representada = RepresentadaGatewaySQLiteFactory.Make().ObterRepresentadaPadrao();

            // With no default represented company, the order keeps its represented-company fields
            // unset and skips the profitability and policy setup.
            if (representada == null)
            {
                return @this;
            }

            @this.RepresentadaID = representada.ID;
            @this.RepresentadaRazaoSocial = representada.RazaoSocial;
            @this.RepresentadaNomeFantasia = representada.NomeFantasia;

            // Runs only after RepresentadaID and the names are assigned, since both follow-up use
            // cases take the order and its represented company.
            AlterarConfiguracaoDeRentabilidadeDoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, @this)
                .Executar(@this.RepresentadaID);
            
            AssociarPoliticasVigentesAoPedidoUsecaseFactory.Make().Executar(@this);

            return @this;
        }
        
        private static Pedido ComFormaDePagamento(this Pedido @this)
        {
            if (@this.JaFoiConfiguradaFormaDePagamento())
            { 
                return @this;
            }
            
            var formaPagamento = FormaDePagamentoGatewaySQLiteFactory
                .Make()
                .ObterAPrimeira();
            
            // If the gateway returns null, FormaPagamentoID keeps its current value.
            if (formaPagamento != null)
            {
                @this.FormaPagamentoID = formaPagamento.ID;
            }

            return @this;
        }
        
        private static bool JaFoiConfiguradaFormaDePagamento(this Pedido @this)
        {
            // An ID of zero or less counts as not configured; e.g. 0 leads to the first payment
            // method being looked up.
            return @this.FormaPagamentoID > 0;
        }

        private static Pedido ComCriadorId(this Pedido @this)
        {
            @this.CriadorID = Sessao.sessao.ColaboradorId;
            return @this;
        }
    }
}
