/*
 * Renders the single-value custom fields of an order and round-trips their values. Three
 * dictionaries keyed by field type choose how to create the input, how to write a stored value
 * into it, and how to read it back into an order value. Text, read-only, date, time and numeric
 * fields share generic handlers, while list fields go through CampoCustomListaSimplesView
 * wrappers. Calls must come in order: ConfigurarCampos picks the fields, ExibirCampos builds their
 * inputs into _camposCustom, and only then can CarregarDados, ObterCamposParaSalvarRegistro or
 * ObterView find a field's input by ID. Read-only inputs are remembered so that
 * AtribuirEdicaoLiberada leaves them disabled.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Core.Pedidos.CamposCustom;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao.Pedido;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.EdicaoPedidoViews
{
    public class CamposCustomView
    {
        private readonly Context _context;
        /// <summary>
        /// Holds a deferred Where query, so every loop over it runs the type filter again over the
        /// result of CampoCustomPedido.Buscar. A null value means the order has nothing stored for
        /// that field yet.
        /// </summary>
        private IEnumerable<KeyValuePair<CampoCustom, CampoCustomPedido>> _camposCustomPedido;

        private Dictionary<TiposCamposCustomEdicaoPedidoEnum, GerarCampoCustom> _gerarCampoCustomFactories;
        private Dictionary<TiposCamposCustomEdicaoPedidoEnum, PolularView> _populadoresDaView;
        private Dictionary<TiposCamposCustomEdicaoPedidoEnum, PopularCampoCustomPedido> _populadoresDoPedido;
        /// <summary>
        /// Maps field ID to its input and is filled by ExibirCampos. The populators and ObterView
        /// index it directly, so an ID that was never displayed throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, EditText> _camposCustom = new Dictionary<int, EditText>();
        /// <summary>
        /// Holds only inputs created by the read-only factory; membership is checked by reference.
        /// </summary>
        private List<View> _viewsSomenteLeitura = new List<View>();
        /// <summary>
        /// Appended once for every list input that is created; the list helpers take the first
        /// wrapper matching a field.
        /// </summary>
        private List<CampoCustomListaSimplesView> ListaSimplesViews = new List<CampoCustomListaSimplesView>();

        /// <summary>
        /// Maps field ID to type and field for display. A repeated ID overwrites the earlier entry,
        /// and nothing ever removes entries.
        /// </summary>
        private readonly Dictionary<int, (TiposCamposCustomEdicaoPedidoEnum, CampoCustom)> _camposParaExibir = new Dictionary<int, (TiposCamposCustomEdicaoPedidoEnum, CampoCustom)>();

        public delegate EditText GerarCampoCustom(CampoCustom campoCustom);
        private delegate void PolularView(CampoCustom campo, CampoCustomPedido valor, EditText view);
        private delegate void PopularCampoCustomPedido(CampoCustom campo, CampoCustomPedido valor);

        public CamposCustomView(
            Context context,
            GerarCampoCustom gerarCampoText,
            GerarCampoCustom gerarCampoData,
            GerarCampoCustom gerarCampoHora,
            GerarCampoCustom gerarCampoNumerico,
            GerarCampoCustom gerarCampoListaDeValorUnico)
        {
            _context = context;

            // The CampoLista entry casts the factory result to AppCompatAutoCompleteTextView, so
            // gerarCampoListaDeValorUnico must return one or InvalidCastException is thrown. It
            // then registers a wrapper for that input.
            _gerarCampoCustomFactories = new Dictionary<TiposCamposCustomEdicaoPedidoEnum, GerarCampoCustom>
            {
                { TiposCamposCustomEdicaoPedidoEnum.CampoTexto, gerarCampoText },
                { TiposCamposCustomEdicaoPedidoEnum.CampoSomenteLeitura, ObterDelegateGerarCampoTextoSomenteLeitura(gerarCampoText) },
                { TiposCamposCustomEdicaoPedidoEnum.CampoData, gerarCampoData },
                { TiposCamposCustomEdicaoPedidoEnum.CampoHora, gerarCampoHora },
                { TiposCamposCustomEdicaoPedidoEnum.CampoNumerico, gerarCampoNumerico },
                { TiposCamposCustomEdicaoPedidoEnum.CampoLista, campoCustom => GerarCampoCustomListaSimplesView(campoCustom, (AppCompatAutoCompleteTextView)gerarCampoListaDeValorUnico(campoCustom)) }
            };

            // All three dictionaries are complete before the constructor returns, so every public
            // method can index them.
            InicializarPopuladoresDaView();
            InicializarPopuladoresDoPedido();
        }

        private GerarCampoCustom ObterDelegateGerarCampoTextoSomenteLeitura(GerarCampoCustom gerarCampoText)
        {
            return campo =>
            {
                var editText = gerarCampoText(campo);

                // The input is disabled and non-focusable from the moment it is created. Recording
                // it in _viewsSomenteLeitura keeps later edit toggling from turning it back on.
                editText.Enabled = false;
                editText.Focusable = false;
                editText.FocusableInTouchMode = false;
                _viewsSomenteLeitura.Add(editText);

                return editText;
            };
        }

        private void InicializarPopuladoresDaView()
        {
            // For CampoLista the view argument is ignored, and the wrapper matching the field in
            // ListaSimplesViews receives the value instead.
            _populadoresDaView = new Dictionary<TiposCamposCustomEdicaoPedidoEnum, PolularView>
            {
                { TiposCamposCustomEdicaoPedidoEnum.CampoTexto, PopularView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoSomenteLeitura, PopularView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoData, PopularView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoHora, PopularView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoNumerico, PopularView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoLista, (campo, valor, _) => CampoCustomListaSimplesView.PopularView(campo, valor, ListaSimplesViews) }
            };
        }

        private void InicializarPopuladoresDoPedido()
        {
            // CampoLista copies the selection from its wrapper, while every other type copies the
            // trimmed text of its input.
            _populadoresDoPedido = new Dictionary<TiposCamposCustomEdicaoPedidoEnum, PopularCampoCustomPedido>
            {
                { TiposCamposCustomEdicaoPedidoEnum.CampoTexto, PopularCampoCustomPedidoComValorDaView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoSomenteLeitura, PopularCampoCustomPedidoComValorDaView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoData, PopularCampoCustomPedidoComValorDaView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoHora, PopularCampoCustomPedidoComValorDaView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoNumerico, PopularCampoCustomPedidoComValorDaView },
                { TiposCamposCustomEdicaoPedidoEnum.CampoLista, (campo, valor) => CampoCustomListaSimplesView.PopularCampoCustomPedido(campo, valor, ListaSimplesViews) }
            };
        }

        public IEnumerable<View> Views
        {
            // Contains only displayed inputs, list inputs included, since every factory returns an
            // EditText.
            get => _camposCustom.Values;
        }

        public void ConfigurarCampos(Core.Pedidos.Pedido pedido)
        {
            _camposCustomPedido = CampoCustomPedido.Buscar(pedido);

            // Keeps only fields whose type has a factory, so the later type lookups in the
            // populator dictionaries find an entry.
            _camposCustomPedido = _camposCustomPedido.Where(c => _gerarCampoCustomFactories.ContainsKey(CampoCustomEntity.ObterTipo(c.Key.Tipo)));

            foreach (var campoCustomPedido in _camposCustomPedido)
            {
                var campo = campoCustomPedido.Key;
                var tipo = CampoCustomEntity.ObterTipo(campo.Tipo);

                if (!_gerarCampoCustomFactories.ContainsKey(tipo))
                {
                    Exception error = new Exception("Campo custom não suportado");
                    DevLogGateway.LogarErro(error, new Dictionary<string, string> { { "nome", campo.Nome } });
                    continue;
                }

                // Fields added by an earlier call stay in place, so calling this again only adds
                // fields or overwrites them by ID.
                _camposParaExibir[campo.ID] = (tipo, campo);
            }
        }

        public void ExibirCampos()
        {
            // Each call runs the factories again. The stored input for each ID is replaced, and
            // read-only and list fields append further entries to their lists.
            foreach (var campoParaExibir in _camposParaExibir)
                _camposCustom[campoParaExibir.Key] = _gerarCampoCustomFactories[campoParaExibir.Value.Item1](campoParaExibir.Value.Item2);
        }

        public void CarregarDados()
        {
            // ExibirCampos must run first, or the lookup by ID throws. Fields without a stored
            // value are skipped and keep the input's initial text.
            foreach (var campoCustomPedido in _camposCustomPedido)
            {
                if (campoCustomPedido.Value == null) continue;

                var tipoCampo = CampoCustomEntity.ObterTipo(campoCustomPedido.Key.Tipo);

                _populadoresDaView[tipoCampo](campoCustomPedido.Key, campoCustomPedido.Value, _camposCustom[campoCustomPedido.Key.ID]);
            }
        }

        private void PopularView(CampoCustom campo, CampoCustomPedido valor, EditText view)
        {
            // The displayed text is whatever the field's GetValor returns for the stored value.
            view.Text = campo.GetValor(valor);
        }

        public List<CampoCustomPedido> ObterCamposParaSalvarRegistro(Core.Pedidos.Pedido pedido)
        {
            var camposCustomParaSalvarRegistro = new List<CampoCustomPedido>();

            foreach (var campoCustomPedido in _camposCustomPedido)
            {
                var campo = campoCustomPedido.Key;
                var tipoCampo = CampoCustomEntity.ObterTipo(campo.Tipo);

                // Existing values with EmpresaID 0 receive the logged company's ID. A missing
                // value is created fresh; for example, field 7 on order 42 gives PedidoID 42 and
                // CampoCustomID 7, plus the logged company.
                if (campoCustomPedido.Value != null && campoCustomPedido.Value.EmpresaID == 0)
                    campoCustomPedido.Value.EmpresaID = Sessao.sessao.EmpresaLogada.ID;

                var campoCustomPedidoParaSalvarRegistro = campoCustomPedido.Value ?? new CampoCustomPedido
                {
                    PedidoID = pedido.ID,
                    EmpresaID = Sessao.sessao.EmpresaLogada.ID,
                    CampoCustomID = campo.ID
                };

                // The populator then writes the current input into the value. Every filtered field
                // yields one entry, even when its input is empty.
                _populadoresDoPedido[tipoCampo](campo, campoCustomPedidoParaSalvarRegistro);

                camposCustomParaSalvarRegistro.Add(campoCustomPedidoParaSalvarRegistro);
            }

            return camposCustomParaSalvarRegistro;
        }

        private void PopularCampoCustomPedidoComValorDaView(CampoCustom campo, CampoCustomPedido valor)
        {
            var view = _camposCustom[campo.ID];
            // Trim strips surrounding whitespace, so "  abc " is stored as "abc".
            campo.SetValor(valor, view.Text.Trim());
        }

        public void RecarregarDoBanco(Core.Pedidos.Pedido pedido)
        {
            // Replaces the list with the same type filter as ConfigurarCampos, so later loops only
            // meet types that have populators.
            _camposCustomPedido = CampoCustomPedido.Buscar(pedido)
                .Where(c => _gerarCampoCustomFactories.ContainsKey(CampoCustomEntity.ObterTipo(c.Key.Tipo)));
        }

        public View ObterView(CampoCustom campoCustom)
        {
            // Throws KeyNotFoundException if ExibirCampos never built an input for this field.
            return _camposCustom[campoCustom.ID];
        }

        private AppCompatAutoCompleteTextView GerarCampoCustomListaSimplesView(CampoCustom campoCustom, AppCompatAutoCompleteTextView view)
        {
            // The wrapper is created without a selection callback, and its view model is built
            // from this field.
            ListaSimplesViews.Add(new CampoCustomListaSimplesView(campoCustom, view, _context));

            return view;
        }

        public void AtribuirAoCabecalhoDoPedidoParaValidacao(CabecalhoDoPedidoParaValidacao cabecalho)
        {
            // ToList materialises the deferred query at call time. Values are whatever the pairs
            // hold now; inputs are not read here.
            cabecalho.CamposCustomSimples = _camposCustomPedido.ToList();
        }

        public void AtribuirEdicaoLiberada(bool edicaoLiberada)
        {
            foreach (var view in Views)
            {
                // Read-only inputs stay disabled whatever the flag says.
                if (EhViewDeCampoSomenteLeitura(view)) continue;

                view.Enabled = edicaoLiberada;
                view.Focusable = edicaoLiberada;

                // FocusableInTouchMode is changed only for EditText inputs; other views keep their
                // current setting.
                if (view is EditText)
                {
                    view.FocusableInTouchMode = edicaoLiberada;
                }
            }
        }

        private bool EhViewDeCampoSomenteLeitura(View view)
        {
            return _viewsSomenteLeitura.Contains(view);
        }
    }
}
