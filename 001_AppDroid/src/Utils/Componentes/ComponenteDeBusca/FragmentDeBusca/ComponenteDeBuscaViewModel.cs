/*
 * Holds the option list for a selection screen, split into a selected bucket and an unselected
 * bucket keyed by OptionState. AtribuirConsulta supplies the data source, and AdicionarDados loads
 * from it, fills both buckets and posts the shimmer and empty-state values. Sections and
 * BuscarLista turn the buckets into a list of headers and options for the adapter. Selecionar
 * moves items between the buckets, clearing them first in single mode. All of these work on the
 * shared _sections and _todosOsItens, so AtribuirConsulta has to come before AdicionarDados.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using AndroidX.Lifecycle;
using App.Droid.Clientes.NovaEdicaoCliente.Seletores;
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using App.Droid.Utils.UI;
using Java.Lang;

namespace App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca
{
    public class ComponenteDeBuscaViewModel : AndroidX.Lifecycle.ViewModel
    {
        /// <summary>
        /// Both start true, so the loading shimmer and the empty message stay on until
        /// AdicionarDados posts new values.
        /// </summary>
        MutableLiveData _exibirShimmer { get; } = new MutableLiveData(new LiveDataHolder<bool>(true));
        public LiveData ExibirShimmer { get => _exibirShimmer; }

        MutableLiveData _exibirMensagemDeTelaVazia { get; } = new MutableLiveData(new LiveDataHolder<bool>(true));
        public LiveData ExibirMensagemDeTelaVazia { get => _exibirMensagemDeTelaVazia; }

        [Obsolete("Utilizar _seletorConfiguracao")]
        private EdicaoPedidoConfigurarSeletores _consultarOpcoes;
        private SeletorConfiguracaoBase _seletorConfiguracao;
        /// <summary>
        /// Full result of the last query. DesmarcarItens uses it to refill the unselected bucket.
        /// </summary>
        private List<OptionModel> _todosOsItens = new List<OptionModel>();

        public SelecionadorDeItensView.SelecionadorTipo TipoCampo;

        /// <summary>
        /// Rebuilt on each read. The selected section appears only when it has items, and the other
        /// section is always present. Example: with 2 selected and 5 others, you get "Selecionados"
        /// followed by "Demais opções"; with none selected, you get a single "Selecione uma opção"
        /// section.
        /// </summary>
        public List<SectionModel> Sections
        {
            get
            {
                var model = new List<SectionModel>();

                var temItensSelecionados = _sections.ContainsKey(OptionState.Selecionado) && _sections[OptionState.Selecionado].Any();

                if (temItensSelecionados)
                {
                    model.Add(new SectionModel("Selecionados", _sections[OptionState.Selecionado]));
                }

                model.Add(new SectionModel(temItensSelecionados ? "Demais opções" : "Selecione uma opção", _sections[OptionState.NaoSelecionado]));

                return model;
            }
        }

        /// <summary>
        /// Flattens each section into its header followed by its options. In the 2+5 example, that
        /// gives 9 entries: a header, 2 options, a header and 5 options.
        /// </summary>
        public List<BaseOptionModel> BuscarLista()
        {
            var baseOptionModel = new List<BaseOptionModel>();

            foreach (var section in Sections)
            {
                baseOptionModel.Add(section);

                if (section.Options != null)
                {
                    baseOptionModel.AddRange(section.Options);
                }
            }

            return baseOptionModel;
        }

        /// <summary>
        /// Both keys exist from construction, so the indexer reads elsewhere never miss.
        /// </summary>
        private IDictionary<OptionState, List<OptionModel>> _sections = new Dictionary<OptionState, List<OptionModel>>
        {
            { OptionState.Selecionado, new List<OptionModel>()},
            { OptionState.NaoSelecionado, new List<OptionModel>()}
        };

        /// <summary>
        /// Options only, without headers, taken from the two buckets in section order.
        /// </summary>
        private List<OptionModel> BuscarOptions()
        {
            return Sections.SelectMany((SectionModel s) => { return s.Options; }).ToList();
        }

        /// <summary>
        /// Uses PostValue, so the LiveData updates are delivered to the main thread even if this
        /// runs elsewhere. The source is _seletorConfiguracao when it is set, and the obsolete
        /// _consultarOpcoes otherwise.
        /// </summary>
        public void AdicionarDados()
        {
            _exibirShimmer.PostValue(new LiveDataHolder<bool>(true));

            if (_seletorConfiguracao != null || _consultarOpcoes != null)
            {
                _todosOsItens = _seletorConfiguracao?.Consultar() ?? _consultarOpcoes.Consultar();
                var itensSelecionados = _seletorConfiguracao?.BuscarSelecionados() ?? _consultarOpcoes.BuscarSelecionados();

                // A bucket is replaced only when the new list is non-empty. An empty result leaves
                // the bucket's previous contents in place.
                if (itensSelecionados.Any())
                {
                    _sections[OptionState.Selecionado] = itensSelecionados;
                }

                // The unselected bucket comes from the IsSelected flags of the full list, while
                // the selected bucket comes from a separate BuscarSelecionados call.
                var itensNaoSelecionados = _todosOsItens.Where(it => !it.IsSelected).ToList();

                if (itensNaoSelecionados.Any())
                {
                    _sections[OptionState.NaoSelecionado] = itensNaoSelecionados;
                }

                // The empty message shows only when both buckets together hold no option.
                _exibirMensagemDeTelaVazia.PostValue(new LiveDataHolder<bool>(BuscarOptions().Count < 1));
            }
            else
            {
                _exibirMensagemDeTelaVazia.PostValue(new LiveDataHolder<bool>(true));
            }

            _exibirShimmer.PostValue(new LiveDataHolder<bool>(false));
        }

        [Obsolete("Utilizar AtribuirConsulta(SeletorConfiguracaoBase configuracao)")]
        public void AtribuirConsulta(EdicaoPedidoConfigurarSeletores edicaoPedidoConfigurarSeletores)
        {
            _consultarOpcoes = edicaoPedidoConfigurarSeletores;
        }

        public void AtribuirConsulta(SeletorConfiguracaoBase configuracao)
        {
            _seletorConfiguracao = configuracao;
        }

        public OptionModel GetOption(int id)
        {
            return BuscarOptions().Find(it => it.Id == id);
        }

        public bool EhPossivelSelecionarMaisDeUm()
        {
            return TipoCampo == SelecionadorDeItensView.SelecionadorTipo.MULTIPLE;
        }

        public bool JaExistemItensSelecionados()
        {
            return _sections[OptionState.Selecionado].Any();
        }

        /// <summary>
        /// Empties the selected bucket and refills the unselected one with a fresh copy of all
        /// queried items, in query order.
        /// </summary>
        private void DesmarcarItens()
        {
            if (JaExistemItensSelecionados())
            {
                _sections[OptionState.Selecionado] = new List<OptionModel>();
                _sections[OptionState.NaoSelecionado] = new List<OptionModel>(_todosOsItens);
            }
        }

        /// <summary>
        /// Toggles an item between the buckets. In single mode, DesmarcarItens empties the selected
        /// bucket first, so the item is always added there. Example: A is selected and B is tapped,
        /// so the buckets reset and B moves alone into Selecionado. Membership uses List.Contains,
        /// which relies on OptionModel's equality.
        /// </summary>
        public void Selecionar(OptionModel item)
        {
            if (!EhPossivelSelecionarMaisDeUm())
            {
                DesmarcarItens();
            }

            if (!_sections[OptionState.Selecionado].Contains(item))
            {
                _sections[OptionState.NaoSelecionado].Remove(item);
                _sections[OptionState.Selecionado].Add(item);
            }
            else
            {
                if (!_sections[OptionState.NaoSelecionado].Contains(item))
                {
                    _sections[OptionState.Selecionado].Remove(item);
                    _sections[OptionState.NaoSelecionado].Add(item);
                }
            }

        }

        /// <summary>
        /// Returns the bucket list itself rather than a copy, so a caller that changes it changes
        /// this view model's state.
        /// </summary>
        public List<OptionModel> PegarItensSelecionados()
        {
            return _sections[OptionState.Selecionado];
        }

        enum OptionState
        {
            Selecionado,
            NaoSelecionado
        }
    }
}
