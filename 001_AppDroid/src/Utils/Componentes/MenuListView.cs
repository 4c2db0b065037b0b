/*
 * Shows a menu as a RecyclerView list built from sections of items. AdicionarSections flattens the
 * sections into _dados, puts a divider between sections and hands the list to the adapter. The
 * other public methods find rows in _dados by MenuId, change them in place and ask the adapter to
 * refresh. AdicionarUmaSecao and RemoverUmaSecao work at the top of the list, stepping past a
 * leading row whose view type is 1.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Menu.Refactory;
using App.Droid.Menu.Refactory.Model;
using JetBrains.Annotations;

namespace App.Droid.Utils.Componentes;

public class MenuListView : ConstraintLayout
{
    private Color _backgroundColor;
    private Color _textColor;
    private List<MenuSectionModel> _sections;
    private RecyclerView _recyclerView;
    private MenuListAdapter _adapter;

    public const int PosicaoInicial = Resource.Id.menu_conta;
    /// <summary>
    /// The view type the adapter reports for a message row. When such a row is at position 0,
    /// section insertion and removal start at index 1.
    /// </summary>
    private const int _tipoDaViewDeMensagem = 1;
    /// <summary>
    /// A flat list of rows in display order, with items and dividers mixed; every lookup below
    /// searches this list.
    /// </summary>
    private List<MenuItemBaseModel> _dados = new List<MenuItemBaseModel>();

    private void Inicializacao(Context context, IAttributeSet attrs = null)
    {
        ConfigurarViews(context);
    }

    private void ConfigurarViews(Context context)
    {
        var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        inflater?.Inflate(Resource.Layout.layout_menu_list, this);
        _recyclerView = FindViewById<RecyclerView>(Resource.Id.rv_menu_lista_de_itens);
        // The adapter starts with its own empty list; data reaches it later through
        // AdicionarItens.
        _adapter = new MenuListAdapter(new List<MenuItemBaseModel>());
        _recyclerView.SetAdapter(_adapter);
    }

    public void AdicionarSections(
        List<MenuSectionModel> sections)
    {
        _dados?.Clear();
        
        _sections = sections;

        // Example: section A with two items and section B with one give A1, A2, divider, B1,
        // divider. The last divider is removed below, leaving A1, A2, divider, B1.
        foreach (var section in sections)
        {
            foreach (var item in section.Itens)
            {
                _dados.Add(item);
            }

            _dados.Add(new MenuDividerModel(Resource.Drawable.menu_divider));
        }

        // This guard lets an empty section list leave _dados empty instead of failing on
        // RemoveAt(-1).
        if (_dados.Count > 0)
        {
            _dados.RemoveAt(_dados.Count - 1);
        }

        AdicionarItens(_dados);
    }

    private void AdicionarItens(
        List<MenuItemBaseModel> dados)
    {
        // A new adapter is created only when none exists; otherwise the existing adapter receives
        // the list through AdicionarDados.
        if (_adapter == null)
        {
            _adapter = new MenuListAdapter(dados);
            _recyclerView.SetAdapter(_adapter);
            return;
        }

        _adapter.AdicionarDados(dados);
    }

    public void AtualizarDescricao(
        int menuId,
        string valor)
    {
        // Only the first row with this MenuId is updated. The whole list is refreshed even when no
        // row matches.
        var itemParaAtualizarDescricao = _dados.Find(it => it.MenuId == menuId);

        if (itemParaAtualizarDescricao != null)
        {
            itemParaAtualizarDescricao.Descricao = valor;
        }

        _adapter.NotifyDataSetChanged();
    }

    public void ExibirOuOcultarItems(
        int menuId,
        bool exibir)
    {
        var itemParaExibirOuOcultar = _dados.Find(it => it.MenuId == menuId);

        // The adapter is told about the row only when its visibility actually changes.
        if (itemParaExibirOuOcultar != null && itemParaExibirOuOcultar.Visibilidade != exibir)
        {
            itemParaExibirOuOcultar.Visibilidade = exibir;
            _adapter.AtualizarItens(itemParaExibirOuOcultar);
        }
    }

    public void AdicionarUmaSecao(
        MenuSectionModel section)
    {
        // Reads the view type at position 0 to decide whether a message row sits at the top.
        var itemDaLista = _adapter.GetItemViewType(0);
        var posicaoParaInserir = itemDaLista == _tipoDaViewDeMensagem ? 1 : 0;

        // Inserts the section's items without a divider, then passes the whole list to the adapter
        // again.
        _dados.InsertRange(posicaoParaInserir, section.Itens);

        AdicionarItens(_dados);
    }

    public void RemoverUmaSecao(
        MenuSectionModel section)
    {
        var itemDaLista = _adapter.GetItemViewType(0);
        var posicaoParaRemover = itemDaLista == _tipoDaViewDeMensagem ? 1 : 0;

        // Removes as many rows as the section has items, starting at the position computed above.
        // The rows are chosen by count and position, not by matching the section's items.
        _dados.RemoveRange(posicaoParaRemover, section.Itens.Count);

        // The range notification updates only those rows instead of rebuilding the list.
        _adapter.NotifyItemRangeRemoved(posicaoParaRemover, section.Itens.Count);
    }

    protected MenuListView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public MenuListView([NotNull] Context context) : base(context)
    {
        Inicializacao(context);
    }

    public MenuListView([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Inicializacao(context, attrs);
    }

    public MenuListView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        Inicializacao(context, attrs);
    }

    public MenuListView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
        context, attrs, defStyleAttr, defStyleRes)
    {
        Inicializacao(context, attrs);
    }

    public void SelecionarItemClicado(int antigoItemSelecionado, int novoItemSelecionado)
    {
        var itemAntigoSelecionado = _dados.Find(it => it.MenuId == antigoItemSelecionado);
        var itemNovoSelecionado = _dados.Find(it => it.MenuId == novoItemSelecionado);

        // Selection moves only when both ids are found; otherwise no flag changes, though the list
        // is still refreshed.
        if (itemNovoSelecionado != null && itemAntigoSelecionado != null)
        {
            itemAntigoSelecionado.EstaSelecionado = false;
            itemNovoSelecionado.EstaSelecionado = true;
        }

        _adapter.NotifyDataSetChanged();
    }
}
