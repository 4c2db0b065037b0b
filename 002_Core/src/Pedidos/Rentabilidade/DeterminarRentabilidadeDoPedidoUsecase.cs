/*
 * Computes the average profitability band of a list of order items, returns it and, when a
 * presenter is set, shows or hides it. The checks match the single-item case: a configuration ID,
 * account permission and an active configuration, with the last two cached per instance. Loading
 * the configuration stores it in a field that RentabilidadeFactoryMethod.Make then uses, and a
 * configuration the gateway reports as missing counts as inactive. Every path returns a
 * RentabilidadeEnum, falling back to Indefinida when a check fails or no average exists.
 */
using Core.Pedidos.Calculos.Descontos;
using Core.Produtos;
using System.Collections.Generic;

namespace Core.Pedidos.Rentabilidade
{
    public class DeterminarRentabilidadeDoPedidoUsecase
    {        
        private PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase;
        private IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway;
        private IVisibilidadeRentabilidadePresenter presenter;
        /// <summary>
        /// Filled by VerificarConfiguracaoAtiva. It stays unset when the gateway throws
        /// ConfiguracaoRentabilidadeInexistenteException, but then the check returns false before
        /// this field is read.
        /// </summary>
        private IConfiguracaoRentabilidadeStruct configuracao;

        private bool? _temPermissao;
        private bool? _configuracaoAtiva;

        public DeterminarRentabilidadeDoPedidoUsecase(PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase,
            IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway,
            IVisibilidadeRentabilidadePresenter presenter)
        {
            this.presenter = presenter;
            this.permiteVisualizarRentabilidadeUsecase = permiteVisualizarRentabilidadeUsecase;
            this.configuracaoRentabilidadeGateway = configuracaoRentabilidadeGateway;
        }

        public RentabilidadeEnum Executar(List<IItemPedido> itens, int? configuracaoRentabilidadeID)
        {
            if (PossuiConfiguracao(configuracaoRentabilidadeID) && TemPermissao() && ConfiguracaoAtiva(configuracaoRentabilidadeID.Value))
            {
                try
                {
                    var rentabilidadeEntity = RentabilidadeFactoryMethod.Make(configuracao);
                    // Throws PercentualDeRentabilidadeMediaInexistenteException when the summed
                    // net or base total is zero, for example for an empty list; the catch below
                    // turns that into Indefinida.
                    var rentabilidadePercentual = rentabilidadeEntity.MediaPercentualDeRentabilidade(itens);
                    var rentabilidadeEnum =  rentabilidadeEntity.FaixaDeRentabilidade(rentabilidadePercentual);

                    // The null-conditional call lets the usecase run without a presenter, which
                    // its factory allows by defaulting the presenter to null.
                    presenter?.MostrarRentabilidade(rentabilidadeEnum);

                    return rentabilidadeEnum;
                }

                catch (PercentualDeRentabilidadeMediaInexistenteException)
                {
                    presenter?.MostrarRentabilidade(RentabilidadeEnum.Indefinida);

                    return RentabilidadeEnum.Indefinida;
                }
            }
            else
            {
                // When a check fails the indicator is hidden rather than showing Indefinida.
                presenter?.EsconderRentabilidade(RentabilidadeEnum.Indefinida);

                return RentabilidadeEnum.Indefinida;
            }
        }

        private bool PossuiConfiguracao(int? configuracaoID)
        {
            return configuracaoID.HasValue;
        }

        private bool TemPermissao()
        {
            if (!_temPermissao.HasValue)
            {
                var temPermissao = permiteVisualizarRentabilidadeUsecase.Executar();
                _temPermissao = temPermissao;
                return temPermissao;
            }

            return _temPermissao.GetValueOrDefault();
        }

        private bool ConfiguracaoAtiva(int configuracaoID)
        {
            if (!_configuracaoAtiva.HasValue)
            {
                var configuracaoAtiva = VerificarConfiguracaoAtiva(configuracaoID);
                _configuracaoAtiva = configuracaoAtiva;
                return configuracaoAtiva;
            }

            return _configuracaoAtiva.GetValueOrDefault();
        }

        private bool VerificarConfiguracaoAtiva(int configuracaoID)
        {
            try
            {
                configuracao = configuracaoRentabilidadeGateway.ObterPorID(configuracaoID);
            }
            catch (ConfiguracaoRentabilidadeInexistenteException)
            {
                return false;
            }
            return new ConfiguracaoRentabilidadeEntity(configuracao).IsAtiva();
        }
    }
}
