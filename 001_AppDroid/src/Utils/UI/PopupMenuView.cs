using AndroidX.AppCompat.Widget;
using Android.Views;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace App.Droid.Utils.UI;

/// <summary>
/// Shows a popup menu when the given view is clicked and publishes the chosen item through
/// AoSelecionarItemDoMenu.
/// </summary>
public sealed class PopupMenuView<TView>
    where TView : View
{
    /// <summary>
    /// Evento que notifica qual item do <see cref="PopupMenu"/> foi selecionado.
    /// </summary>
    private readonly Subject<IMenuItem> _aoSelecionarItemDoMenu = new();

    public PopupMenuView(TView view, int menuResourceId)
    {
        View = view;
        MenuResourceId = menuResourceId;

        // The click subscription is never disposed, so it lives as long as the view keeps this
        // instance reachable.
        InitBindings();
    }

    /// <summary>
    /// Membro da <see cref="View"/> responsável por exibir o <see cref="PopupMenu"/>.
    /// </summary>
    public View View { get; }

    /// <summary>
    /// Identificador do recurso de menu inflado no <see cref="PopupMenu"/>.
    /// </summary>
    public int MenuResourceId { get; }

    /// <summary>
    /// Este método é chamado após inflar o menu de um <see cref="PopupMenu"/>,
    /// antes de exibi-lo.
    /// </summary>
    public Action<IMenu>? AoInflarMenu { get; set; }

    /// <summary>
    /// Evento que notifica qual item do <see cref="PopupMenu"/> foi selecionado.
    /// </summary>
    public IObservable<IMenuItem> AoSelecionarItemDoMenu => _aoSelecionarItemDoMenu;

    private void InitBindings()
    {
        View.Events()
            .Click
            .Subscribe(_ => ApresentarMenu());
    }

    /// <summary>
    /// A new PopupMenu is built on every click, so AoInflarMenu runs each time and can adjust items
    /// to the current state.
    /// </summary>
    private void ApresentarMenu()
    {
        var popupMenu = new PopupMenu(View.Context, View);
        popupMenu.Inflate(MenuResourceId);

        // Called after Inflate and before Show, so changes to the menu are visible when it opens.
        AoInflarMenu?.Invoke(popupMenu.Menu);

        popupMenu.MenuItemClick += AoSelecionarItemDoMenuImpl;
        popupMenu.Show();
    }

    /// <summary>
    /// Marking the event handled stops the menu item's default processing from also running.
    /// </summary>
    private void AoSelecionarItemDoMenuImpl(object? sender, PopupMenu.MenuItemClickEventArgs e)
    {
        // Notifica;
        _aoSelecionarItemDoMenu.OnNext(e.Item);

        // Indica ao "popupMenu" que este evento foi tratado;
        e.Handled = true;
    }

    /// <summary>
    /// Only toggles visibility; a Gone view takes no clicks, so the menu cannot open.
    /// </summary>
    public void Exibir()
    {
        View.Visibility = ViewStates.Visible;
    }

    public void Esconder()
    {
        View.Visibility = ViewStates.Gone;
    }
}
