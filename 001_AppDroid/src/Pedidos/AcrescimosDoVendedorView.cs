/*
 * Manages the seller surcharge inputs on the order item edit screen. It is a panel of decimal text
 * fields whose values are kept as negative numbers, using the seller-discount field rules.
 * ConfigurarVisibilidadeDoPainel(true) must run first, because it looks up the panel and creates
 * the field list that every field-creating method writes to. AdicionarCamposDeAcrescimo then adds
 * one field per stored value plus two blank ones, and ObterTodosOsCampos turns the filled text
 * back into negated decimals. SalvarCamposDeAcrescimo and RestaurarCamposDeAcrescimo carry the
 * filled text through a Bundle when the screen is recreated.
 */
using Android.Text;
using Android.Widget;
using App.Droid.Extensions;
using App.Droid.Pedidos.EdicaoItemPedidoPacote;
using App.Droid.Pedidos.Usecases;
using Core.CasasDecimais;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Interfaces;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace App.Droid.Pedidos
{
    public class AcrescimosDoVendedorView
    {
        /// <summary>
        /// Bundle key; nameof makes the key the constant's own name.
        /// </summary>
        private const string CamposAcrescimosDoVendedor = nameof(CamposAcrescimosDoVendedor);
        private LinearLayout _painelAcrescimosDoVendedor;
        /// <summary>
        /// Stays null until ConfigurarVisibilidadeDoPainel is called with true. ZerarCampos and
        /// ObterAcrescimosPreenchidos tolerate the null, but the field-creating and restoring
        /// methods need the list.
        /// </summary>
        private List<EditText> _camposAcrescimosDoVendedor;
        private readonly EdicaoItemPedido _activity;
        
        public AcrescimosDoVendedorView(EdicaoItemPedido activity)
        {
            _activity = activity;
        }

        private void ExibirPainelDeAcrescimosDoVendedor()
        {
            var textoAcrescimosDoVendedorParaEncontrarPainel = _activity.FindViewById<TextView>(Resource.Id.textVAcrescimosDoVendedorParaEncontrarPainel);
            _painelAcrescimosDoVendedor.Visibility = Android.Views.ViewStates.Visible;
            textoAcrescimosDoVendedorParaEncontrarPainel.Visibility = Android.Views.ViewStates.Visible;
        }

        /// <summary>
        /// When surcharges are not allowed nothing is looked up, so the panel keeps its layout
        /// visibility and the field list stays null.
        /// </summary>
        public void ConfigurarVisibilidadeDoPainel(bool permiteAdicionarAcrescimo)
        {
            if (!permiteAdicionarAcrescimo)
            {
                return;
            }
            
            _painelAcrescimosDoVendedor = _activity.FindViewById<LinearLayout>(Resource.Id.painelAcrescimosDoVendedor);
            _camposAcrescimosDoVendedor = new List<EditText>();
            ExibirPainelDeAcrescimosDoVendedor();
        }

        /// <summary>
        /// Order matters: the stored values come first so the two blank fields end up at the
        /// bottom. Example: stored [-5, -2] yields four fields, two filled and two blank.
        /// </summary>
        public void AdicionarCamposDeAcrescimo(List<decimal> acrescimosDoVendedor)
        {
            AdicionarCamposJaPreenchidos(acrescimosDoVendedor);
            AdicionarCamposVaziosParaPreenchimento();
        }

        /// <summary>
        /// Only non-blank field texts are read. Each is trimmed, rounded with the seller-discount
        /// rules and negated, so a field whose parsed value is 5 contributes -5.
        /// </summary>
        public List<decimal> ObterTodosOsCampos()
        {
            List<decimal> acrescimos = new List<decimal>();
            List<string> acrescimosPreenchidos = ObterAcrescimosPreenchidos().ToList();
            foreach (string acrescimo in acrescimosPreenchidos)
            {
                decimal valorParseado = CamposDoItemDoPedido.DescontoDoVendedor.Arredondar(acrescimo.Trim());
                acrescimos.Add(decimal.Negate(valorParseado));
            }
            return acrescimos;
        }

        /// <summary>
        /// Clears every tracked field without firing its watcher. Each field must be a key in
        /// watchersCampos or the indexer throws. With no field list this does nothing.
        /// </summary>
        public void ZerarCampos(Dictionary<EditText, ITextWatcher> watchersCampos)
        {
            _camposAcrescimosDoVendedor?.ForEach(campo =>
            {
                campo.AlterarTextoSemDispararEvento(string.Empty, watchersCampos[campo]);
            });
        }
        
        public IEnumerable<string> ObterAcrescimosPreenchidos()
        {
            // Returns an empty list when the field list was never created, so saving state still
            // works with the panel hidden.
            return _camposAcrescimosDoVendedor?.Select(campo => campo.Text).Where(acrescimo => !string.IsNullOrWhiteSpace(acrescimo)) ?? new List<string>();
        }
        
        private void AdicionarCamposVaziosParaPreenchimento()
        {
            // Zero is not a filled surcharge, so these two fields start empty.
            CriarCampo(0);
            CriarCampo(0);
        }
        
        private void AdicionarCamposJaPreenchidos(List<decimal> acrescimosJaAdicionadosNoPedido)
        {
            foreach (var acrescimo in acrescimosJaAdicionadosNoPedido)
            {
                CriarCampo(acrescimo);
            }
        }

        /// <summary>
        /// Each field is added to the screen, masked, optionally filled and then tracked. Only
        /// tracked fields are later read, cleared, saved or reused on restore.
        /// </summary>
        private void CriarCampo(decimal acrescimo)
        {
            EditText campo = AdicionarCampoNaTela();
            AplicarMascaraDecimalNoCampo(campo);
            PreencherCampoSeAcrescimoFoiPreenchido(campo, acrescimo);
            SalvarReferenciaDoCampo(campo);
        }

        private EditText AdicionarCampoNaTela()
        {
            return _activity.AdicionarCampoCadastro(_painelAcrescimosDoVendedor, _activity.Resources.GetString(Resource.String.rotulo_valor), null);
        }

        private void AplicarMascaraDecimalNoCampo(EditText campo)
        {
            ConfiguracoesDoCampo configuracoesDoCampo = ObterConfiguracoesDoCampo.Executar(CamposEnum.DescontoDoVendedor);
            
            // The mask's lower bound is the negated minimum from the DescontoDoVendedor field
            // configuration.
            _activity.AplicarMascaraDecimal(CamposEnum.DescontoDoVendedor, campo, new ValidacaoDecimal
            {
                ValorMinimo = -configuracoesDoCampo.ValorMinimo
            });
        }
        
        private void PreencherCampoSeAcrescimoFoiPreenchido(EditText campo, decimal acrescimo)
        {
            // Only negative values count as filled; zero or positive values leave the field blank.
            if (AcrescimoFoiPreenchido(acrescimo))
            {
                campo.Text = CamposDoItemDoPedido.DescontoDoVendedor.Apresentar(acrescimo);
            }
        }

        private void SalvarReferenciaDoCampo(EditText campo)
        {
            _camposAcrescimosDoVendedor.Add(campo);
        }

        public void SalvarCamposDeAcrescimo(Bundle outState)
        {
            var acrescimosPreenchidos = ObterAcrescimosPreenchidos();
            outState.PutStringArrayList(CamposAcrescimosDoVendedor, acrescimosPreenchidos.ToList());
        }

        /// <summary>
        /// Each saved text is parsed, negated and placed in the first blank field, and a new field
        /// is created only when none is blank. Example: two blank fields and three saved texts fill
        /// both and add a third field. Nothing happens when the key is absent from the bundle.
        /// </summary>
        public void RestaurarCamposDeAcrescimo(Bundle savedInstanceState)
        {
            var acrescimosSalvos = savedInstanceState.GetStringArrayList(CamposAcrescimosDoVendedor);
            if (acrescimosSalvos == null)
            {
                return;
            }
            
            ObterValorDoDescontoOuAcrescimoAPartirDoTextoUseCase obterValorDoDescontoOuAcrescimoAPartirDoTextoUseCase =
                new ObterValorDoDescontoOuAcrescimoAPartirDoTextoUseCase();

            foreach (string texto in acrescimosSalvos)
            {
                decimal valorAcrescimoFormatado = obterValorDoDescontoOuAcrescimoAPartirDoTextoUseCase.Executar(texto);
                decimal acrescimo = ObterValorParaAcrescimo(valorAcrescimoFormatado);
                PreencherValorOuAdicionarCampo(acrescimo);
            }
        }
        
        private void PreencherValorOuAdicionarCampo(decimal valor)
        {
            EditText campoDeDescontoNaoPreenchido = ObterCamposDeAcrescimoNaoPreenchido();
            
            if (campoDeDescontoNaoPreenchido == null)
            {
                CriarCampo(valor);
                return;
            }
            
            campoDeDescontoNaoPreenchido.Text = CamposDoItemDoPedido.DescontoDoVendedor.Apresentar(valor);
        }
        
        private EditText ObterCamposDeAcrescimoNaoPreenchido()
        {
            // Returns null when every tracked field has text, which makes the caller create a new
            // field.
            return _camposAcrescimosDoVendedor.FirstOrDefault(campo => string.IsNullOrWhiteSpace(campo.Text));
        }
        
        private decimal ObterValorParaAcrescimo(decimal valor)
        {
            return -valor;
        }
        
        /// <summary>
        /// Keeps at least one blank field available for typing.
        /// </summary>
        public void AdicionarCampoDeAcrescimoSeNaoExistirAlgumLivre()
        {
            if (!_camposAcrescimosDoVendedor.Any(campo => string.IsNullOrWhiteSpace(campo.Text)))
            {
                CriarCampo(0);
            }
        }

        private static bool AcrescimoFoiPreenchido(decimal acrescimo)
        {
            // Surcharges are held as negative numbers, so this sign check separates a real value
            // from the empty default of 0.
            return acrescimo < 0;
        }
    }
}
