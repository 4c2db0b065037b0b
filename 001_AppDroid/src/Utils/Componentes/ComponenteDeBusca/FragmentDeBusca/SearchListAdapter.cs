/*
 * RecyclerView adapter for the flattened list of headers and options produced by the view model.
 * It keeps the list it was given plus a filtered copy that drives binding. Filtrar rebuilds that
 * copy from a text match and drops headers while searching. Headers and options use separate view
 * types. Option holders show a radio button or a checkbox depending on the mode, and on a tap they
 * flip IsSelected and then call the selecionar callback.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App.Droid.Extensions;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca
{
    public class SearchListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// _listaOriginal keeps the caller's list reference, and _listaFiltada is this adapter's
        /// own list, which ItemCount and binding read.
        /// </summary>
        private List<BaseOptionModel> _listaOriginal = new List<BaseOptionModel>();
        private List<BaseOptionModel> _listaFiltada = new List<BaseOptionModel>();
        private Action<OptionModel> _selecionar;
        private SelecionadorDeItensView.SelecionadorTipo _tipoCampo;

        /// <summary>
        /// View type codes returned by GetItemViewType and consumed by OnCreateViewHolder.
        /// </summary>
        const int SectionView = 1;
        const int OptionView = 2;

        public SearchListAdapter(List<BaseOptionModel> data, Action<OptionModel> selecionar, SelecionadorDeItensView.SelecionadorTipo tipoCampo)
        {
            _listaOriginal = data;
            _listaFiltada.AddRange(data);
            _selecionar = selecionar;
            _tipoCampo = tipoCampo;
        }

        /// <summary>
        /// Case-insensitive substring match on Text, with section headers excluded, so results form
        /// a flat option list. Example: "ana" keeps "Mariana" and "Ana Paula" but no section title.
        /// An empty string restores the full list, headers included.
        /// </summary>
        public void Filtrar(string textoBusca)
        {
            if (textoBusca != "")
            {
                textoBusca = textoBusca.ToLower();

                _listaFiltada.Clear();
                foreach (var item in _listaOriginal)
                {
                    if (!(item is SectionModel) && item.Text.ToLower().Contains(textoBusca))
                    {
                        _listaFiltada.Add(item);
                    }
                }
            }
            else
            {
                _listaFiltada.Clear();
                _listaFiltada.AddRange(_listaOriginal);
            }

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Replaces both lists. Only MULTIPLE mode calls NotifyDataSetChanged here; in other modes,
        /// the filtered list changes without a refresh notice.
        /// </summary>
        public void NotificarListaOriginal(List<BaseOptionModel> data)
        {
            _listaOriginal = data;
            _listaFiltada.Clear();
            _listaFiltada.AddRange(data);

            if (_tipoCampo == SelecionadorDeItensView.SelecionadorTipo.MULTIPLE)
            {
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The choice depends on the runtime type of each entry, so a SectionModel is always drawn
        /// as a header.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return _listaFiltada[position] is SectionModel ? SectionView : OptionView;
        }

        /// <summary>
        /// The casts rely on GetItemViewType having produced the matching holder type for this
        /// position.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder as SearchListViewHolder is SearchListViewHolder searchListViewHolder)
            {
                var optionModel = (OptionModel)_listaFiltada[position];
                searchListViewHolder.Configure(optionModel);
            }

            if (holder as SectinViewHolder is SectinViewHolder searchSectionHolder)
            {
                var sectionModel = (SectionModel)_listaFiltada[position];
                searchSectionHolder.Configurar(sectionModel);
            }

        }

        /// <summary>
        /// Any view type other than SectionView gets an option holder.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == SectionView)
            {
                return SectinViewHolder.Create(parent);
            }
            else
            {
                return SearchListViewHolder.Create(parent, _selecionar, _tipoCampo);
            }
        }

        public override int ItemCount
        {
            get
            {
                return _listaFiltada.Count;
            }
        }

        public class SectinViewHolder : RecyclerView.ViewHolder
        {
            private TextView _tituloSecaoTextView { get; }

            public SectinViewHolder(View itemView) : base(itemView)
            {
                _tituloSecaoTextView = itemView.FindViewById<TextView>(Resource.Id.tituloSecao_itemListaSelecionarFiltrar_selecao);
            }

            /// <summary>
            /// Inflated with attachToRoot false, because RecyclerView attaches the view itself.
            /// </summary>
            public static SectinViewHolder Create(ViewGroup parent)
            {
                View view = LayoutInflater.From(parent.Context)
                            .Inflate(Resource.Layout.item_selecao_boolean, parent, false);

                return new SectinViewHolder(view);
            }

            public void Configurar(SectionModel item)
            {
                _tituloSecaoTextView.Text = item.SectionTitle;
            }
        }

        public class SearchListViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
        {
            private OptionModel _optionModel;
            private Action<OptionModel> _selecionar;
            private SelecionadorDeItensView.SelecionadorTipo _tipoCampo;
            private TextView _itemTextView { get; }
            private ConstraintLayout _container { get; }
            private RadioButton _rbViewItem { get; }
            private CheckBox _cbViewItem { get; }
            /// <summary>
            /// Only the control for the current mode is made visible. The other control keeps the
            /// visibility set in the layout.
            /// </summary>
            public SearchListViewHolder(View itemView, Action<OptionModel> selecionar, SelecionadorDeItensView.SelecionadorTipo tipoCampo) : base(itemView)
            {
                _selecionar = selecionar;
                _container = itemView.FindViewById<ConstraintLayout>(Resource.Id.conteiner_itemListaSelecionarFiltrar_selecao);
                _rbViewItem = itemView.FindViewById<RadioButton>(Resource.Id.radioButton_itemListaSelecionarFiltrar_selecao);
                _cbViewItem = itemView.FindViewById<CheckBox>(Resource.Id.checkBox_itemListaSelecionarFiltrar_selecao);
                _tipoCampo = tipoCampo;

                switch (tipoCampo)
                {
                    case SelecionadorDeItensView.SelecionadorTipo.SINGLE:
                        _rbViewItem.Visibility = ViewStates.Visible;
                        break;
                    case SelecionadorDeItensView.SelecionadorTipo.MULTIPLE:
                        _cbViewItem.Visibility = ViewStates.Visible;
                        break;
                }
            }

            public void Configure(OptionModel optionModel)
            {
                _optionModel = optionModel;

                // The same neutral_950 colour is applied whether or not the option is enabled.
                var colorConstraintLayoutTextModelIsEnabled = _rbViewItem.Context.ObterCor(Resource.Color.neutro_950);

                switch (_tipoCampo)
                {
                    case SelecionadorDeItensView.SelecionadorTipo.SINGLE:
                        {
                            _rbViewItem.Text = optionModel.Option;
                            // In SINGLE mode, a selected row is disabled, so tapping it cannot
                            // unselect it. Only choosing another row changes the selection.
                            _rbViewItem.Enabled = optionModel.IsEnabled && !optionModel.IsSelected;
                            _rbViewItem.SetTextColor(colorConstraintLayoutTextModelIsEnabled);
                            _rbViewItem.Checked = optionModel.IsSelected;
                            // Rebinding the listener on every bind, together with _optionModel,
                            // makes a reused holder report the row it currently shows.
                            _rbViewItem.SetOnClickListener(this);
                            break;
                        }
                    case SelecionadorDeItensView.SelecionadorTipo.MULTIPLE:
                        {   
                            _cbViewItem.Text = optionModel.Option;
                            // In MULTIPLE mode, the enabled state ignores IsSelected, so a checked
                            // box can be unchecked.
                            _cbViewItem.Enabled = optionModel.IsEnabled;
                            _cbViewItem.SetTextColor(colorConstraintLayoutTextModelIsEnabled);
                            _cbViewItem.Checked = optionModel.IsSelected;
                            _cbViewItem.SetOnClickListener(this);
                            break;
                        }
                }
            }

            public static SearchListViewHolder Create(ViewGroup parent, Action<OptionModel> selecionar, SelecionadorDeItensView.SelecionadorTipo tipoCampo)
            {
                View view = LayoutInflater.From(parent.Context)
                            .Inflate(Resource.Layout.item_selecao, parent, false);

                return new SearchListViewHolder(view, selecionar, tipoCampo);
            }

            /// <summary>
            /// The flag is flipped before the callback runs, so the callback receives the model
            /// with its new state.
            /// </summary>
            public void OnClick(View v)
            {
                _optionModel.IsSelected = !_optionModel.IsSelected;
                _selecionar(_optionModel);
            }
        }
    }
}
