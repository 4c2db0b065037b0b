/*
 * Decides the profitability band of one order item and hands it to the presenter, and shows
 * nothing when the checks fail. Executar and ExecutarAsync run the same chain of checks: the ID
 * must be present, the account must be allowed, and the configuration loaded from the gateway must
 * be active. The permission and activeness answers are cached in nullable fields on first use.
 * Loading the configuration stores it in a field that the band calculation then reads, so the
 * activeness check must run before RentabilidadeFactoryMethod.Make.
 */
using System;

namespace Core.Pedidos.Rentabilidade
{
    public class DeterminarRentabilidadeDoItemUsecase
    {
        private PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase;
        private IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway;
        private IVisibilidadeRentabilidadePresenter presenter;
        /// <summary>
        /// Set only as a side effect of VerificarConfiguracaoAtiva, and read by both Executar paths
        /// after the chain succeeds.
        /// </summary>
        private IConfiguracaoRentabilidadeStruct configuracao;

        private bool? _temPermissao;
        /// <summary>
        /// Keeps the first activeness answer for the life of the instance, whatever ID later calls
        /// pass, so later calls also reuse the configuracao loaded by the first call.
        /// </summary>
        private bool? _configuracaoAtiva;

        public DeterminarRentabilidadeDoItemUsecase(PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase,
            IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway,
            IVisibilidadeRentabilidadePresenter presenter)
        {
            this.permiteVisualizarRentabilidadeUsecase = permiteVisualizarRentabilidadeUsecase;
            this.configuracaoRentabilidadeGateway = configuracaoRentabilidadeGateway;
            this.presenter = presenter;
        }

        public void Executar(IItemPedido item, int? configuracaoRentabilidadeID)
        {
            // The order of these checks matters. The HasValue test makes .Value safe, and
            // permission is checked before the configuration is loaded, so without permission the
            // gateway is never called.
            if (PossuiConfiguracao(configuracaoRentabilidadeID) && TemPermissao() && ConfiguracaoAtiva(configuracaoRentabilidadeID.Value))
            {
                var rentabilidadeEnum = RentabilidadeFactoryMethod.Make(configuracao)
                    .FaixaDeRentabilidade(item);

                presenter.MostrarRentabilidade(rentabilidadeEnum);
            }
        }

        public async System.Threading.Tasks.Task ExecutarAsync(IItemPedido item, int? configuracaoRentabilidadeID)
        {
            var podeVerRentabilidade = await Infraestrutura.Threading.Tasks.AppTask.Run(() =>
            {
                return PossuiConfiguracao(configuracaoRentabilidadeID) && TemPermissao() && ConfiguracaoAtiva(configuracaoRentabilidadeID.Value);
            });

            if (podeVerRentabilidade)
            {
                // The band is also computed through AppTask.Run, and the presenter is called only
                // after both awaits finish.
                var rentabilidadeEnum = await Infraestrutura.Threading.Tasks.AppTask.Run(() => RentabilidadeFactoryMethod.Make(configuracao)
                    .FaixaDeRentabilidade(item));

                presenter.MostrarRentabilidade(rentabilidadeEnum);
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
            configuracao = configuracaoRentabilidadeGateway.ObterPorID(configuracaoID);
            return new ConfiguracaoRentabilidadeEntity(configuracao).IsAtiva();
        }
    }
}
