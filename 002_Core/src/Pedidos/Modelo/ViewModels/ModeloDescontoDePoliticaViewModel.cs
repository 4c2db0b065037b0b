using Core.CasasDecimais;
using Core.Infraestrutura.Validacao;
using Core.Pedidos.Modelo.ItemPedido;
using Core.PoliticasComerciais;
using System;

namespace Core.Pedidos.Modelo.ViewModels
{
    /// <summary>
    /// Classe feita para moldar o desconto usado quando o desconto do item pedido está limitado pela política comercial.
    /// Pode lidar com valores que variam entre desconto e acréscimo, tratando ambos de maneira equivalente.
    /// </summary>
    public class ModeloDescontoDePoliticaViewModel
    {
        /// <param name="descontoInicialAplicado">Desconto que já está aplicado no item pedido. Esperado que esteja no modelo.</param>
        /// <param name="descontoMaximo">Desconto máximo que pode ser alcançado segundo a política comercial. Pode ser acréscimo ou desconto, depende da finalidade do cálculo.</param>
        public ModeloDescontoDePoliticaViewModel(decimal descontoInicialAplicado, decimal descontoMaximo)
        {
            DescontoMaximo = descontoMaximo;
            // The field only shows magnitudes; the sign is restored from _ehAcrescimo when read.
            DescontoUi = CamposDoItemDoPedido.DescontoDePolitica.Apresentar(Math.Abs(descontoInicialAplicado));
            // Direction comes from the maximum, not the applied value, so both share one sign
            // convention.
            _ehAcrescimo = PoliticasComerciaisServices.EhAcrescimo(descontoMaximo);
        }

        /// <summary>
        /// Starts the field already filled with the policy maximum.
        /// </summary>
        private ModeloDescontoDePoliticaViewModel(decimal descontoMaximo)
        {
            DescontoMaximo = descontoMaximo;
            DescontoUi = CamposDoItemDoPedido.DescontoDePolitica.Apresentar(Math.Abs(descontoMaximo));
            _ehAcrescimo = PoliticasComerciaisServices.EhAcrescimo(descontoMaximo);
        }

        /// <summary>
        /// Indica se o desconto está vazio ou é igual a 0. Caso seja verdade, pode querer ser exibido de maneira diferente para o usuário, por exemplo.
        /// </summary>
        public bool DescontoVazioOuZero => (Desconto == decimal.Zero);

        /// <summary>
        /// Desconto ou acréscimo em formato de número. Pode ser 0.
        /// </summary>
        public decimal Desconto => ObterDescontoOuAcrescimo();

        /// <summary>
        /// Desconto ou acréscimo em formato de texto. É usado na interface do usuário. Pode ser string vazia.
        /// </summary>
        public string DescontoUi { get; private set; }

        public decimal DescontoMaximo { get; }

        #region Métodos de negócio.

        public static ModeloDescontoDePoliticaViewModel Make(Desconto desconto)
        {
            return new ModeloDescontoDePoliticaViewModel(desconto.DescontoAplicado, desconto.DescontoMaximo);
        }

        /// <summary>
        /// É possível que <see cref="DescontoUi"/> seja string vazia e o desconto seja 0.
        /// </summary>
        /// <returns>Desconto ou acréscimo formatado como número.</returns>
        private decimal ObterDescontoOuAcrescimo()
        {
            // Blank text reads as 0; otherwise the typed text is rounded by the field rules on
            // every read.
            var desconto = string.IsNullOrWhiteSpace(DescontoUi) ? decimal.Zero : CamposDoItemDoPedido.DescontoDePolitica.Arredondar(DescontoUi.Trim());

            if (_ehAcrescimo)
            {
                // Surcharges are returned negative, so typing 5 with a surcharge policy yields -5.
                desconto = decimal.Negate(desconto);
            }

            return desconto;
        }

        /// <summary>
        /// <see cref="DescontoUi"/> Para ser notificado da mudança na propriedade <see cref="DescontoUi"/>.
        /// </summary>
        public void NotificarDescontoUiAtualizado(string descontoUiAtualizado)
        {
            // Must be called on every edit, since Desconto is derived from this text.
            DescontoUi = descontoUiAtualizado;
        }

        /// <summary>
        /// Para obter o validador <see cref="ValidacaoDecimal"/> equivalente ao momento da chamada.
        /// <para/>Valida se o desconto digitado não violou as regras da política comercial.
        /// </summary>
        public ValidacaoDecimal ObterValidadorDeDesconto()
        {
            // A new validator each call, reflecting the direction and maximum at that time.
            return new ValidacaoDeDescontoDePolitica(_ehAcrescimo, DescontoMaximo);
        }

        private readonly bool _ehAcrescimo;

        #endregion Métodos de negócio.
    }
}
