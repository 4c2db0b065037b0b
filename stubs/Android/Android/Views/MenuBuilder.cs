// Stand-in for Android's menu implementation (com.android.internal.view.menu.MenuBuilder / MenuItemImpl): the items of an
// options, popup or navigation menu, kept in order with their state; PerformIdentifierAction clicks one, expanding a
// collapsible action view.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Graphics.Drawables;
using Java.Lang;

namespace Android.Views
{
    public class MenuBuilder : Java.Lang.Object, IMenu
    {
        readonly List<MenuItemImpl> _itens = new List<MenuItemImpl>();

        public MenuBuilder(Context context) { Context = context; }

        public Context Context { get; }
        /// <summary>Called when an item is chosen and its own listener did not handle it (the activity's OnOptionsItemSelected...).</summary>
        public Func<IMenuItem, bool> AoSelecionar { get; set; }
        /// <summary>The items in display order.</summary>
        public IReadOnlyList<IMenuItem> Itens => _itens;

        public IMenuItem Add(int titleRes) => Add(0, 0, 0, titleRes);
        public IMenuItem Add(ICharSequence title) => Add(0, 0, 0, title);
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes)
            => Add(groupId, itemId, order, Android.Host.Recursos.Texto(titleRes).ToCharSequence());
        public IMenuItem Add(int groupId, int itemId, int order, ICharSequence title)
        {
            var item = new MenuItemImpl(this, groupId, itemId, order, title);
            int i = _itens.FindLastIndex(x => x.Order <= order);
            _itens.Insert(i + 1, item);
            return item;
        }
        public ISubMenu AddSubMenu(ICharSequence title) => AddSubMenu(0, 0, 0, title);
        public ISubMenu AddSubMenu(int groupId, int itemId, int order, ICharSequence title)
        {
            var item = (MenuItemImpl)Add(groupId, itemId, order, title);
            var sub = new SubMenuBuilder(Context, item) { AoSelecionar = i => AoSelecionar?.Invoke(i) ?? false };
            item.SubMenuInterno = sub;
            return sub;
        }
        public void Clear() => _itens.Clear();
        /// <summary>
        /// Closing does nothing in this stub, whereas Android closes the menu if it is open.
        /// </summary>
        public void Close() { }
        public IMenuItem FindItem(int id)
        {
            foreach (var item in _itens)
            {
                if (item.ItemId == id) return item;
                var sub = item.SubMenu?.FindItem(id);
                if (sub != null) return sub;
            }
            return null;
        }
        public IMenuItem GetItem(int index) => _itens[index];
        public bool HasVisibleItems => _itens.Any(i => i.IsVisible);
        public void RemoveGroup(int groupId) => _itens.RemoveAll(i => i.GroupId == groupId);
        public void RemoveItem(int id) => _itens.RemoveAll(i => i.ItemId == id);
        public void SetGroupCheckable(int group, bool checkable, bool exclusive)
        {
            foreach (var i in _itens.Where(i => i.GroupId == group)) { i.SetCheckable(checkable); i.Exclusivo = exclusive; }
        }
        public void SetGroupEnabled(int group, bool enabled)
        {
            foreach (var i in _itens.Where(i => i.GroupId == group)) i.SetEnabled(enabled);
        }
        public void SetGroupVisible(int group, bool visible)
        {
            foreach (var i in _itens.Where(i => i.GroupId == group)) i.SetVisible(visible);
        }
        /// <summary>
        /// The flags are ignored in this stub, while Android uses them to decide whether the menu
        /// closes. An item with a sub-menu only runs Executar here; Android would open the
        /// sub-menu.
        /// </summary>
        public bool PerformIdentifierAction(int id, MenuPerformFlags flags)
            => FindItem(id) is MenuItemImpl item && item.Executar();
        public int Size() => _itens.Count;

        internal void MarcarExclusivo(MenuItemImpl marcado)
        {
            foreach (var i in _itens.Where(i => i != marcado && i.GroupId == marcado.GroupId && i.Exclusivo)) i.Marcado = false;
        }
        internal bool Selecionar(IMenuItem item) => AoSelecionar?.Invoke(item) ?? false;
    }

    public class SubMenuBuilder : MenuBuilder, ISubMenu
    {
        public SubMenuBuilder(Context context, IMenuItem item) : base(context) { Item = item; }
        public IMenuItem Item { get; }
        public ICharSequence HeaderTitle { get; private set; }
        public ISubMenu SetHeaderTitle(ICharSequence title) { HeaderTitle = title; return this; }
        public ISubMenu SetIcon(int iconRes) { Item.SetIcon(iconRes); return this; }
    }

    public class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        readonly MenuBuilder _menu;
        IMenuItemOnMenuItemClickListener _onClick;
        IMenuItemOnActionExpandListener _onExpand;

        public MenuItemImpl(MenuBuilder menu, int groupId, int itemId, int order, ICharSequence title)
        {
            _menu = menu; GroupId = groupId; ItemId = itemId; Order = order; TitleFormatted = title;
        }

        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public ICharSequence TitleFormatted { get; private set; }
        public ICharSequence TitleCondensedFormatted => TitleFormatted;
        public Drawable Icon { get; private set; }
        public View ActionView { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked => Marcado;
        public bool IsCheckable { get; private set; }
        public bool IsActionViewExpanded { get; private set; }
        public bool HasSubMenu => SubMenuInterno != null;
        public ISubMenu SubMenu => SubMenuInterno;
        public Intent Intent { get; private set; }
        public ShowAsAction ShowAsAction { get; private set; }
        internal SubMenuBuilder SubMenuInterno { get; set; }
        internal bool Marcado { get; set; }
        internal bool Exclusivo { get; set; }

        public IMenuItem SetTitle(int title) => SetTitle(Android.Host.Recursos.Texto(title).ToCharSequence());
        public IMenuItem SetTitle(ICharSequence title) { TitleFormatted = title; return this; }
        public IMenuItem SetIcon(int iconRes) => SetIcon(iconRes == 0 ? null : Drawable.DoRecurso(_menu.Context, iconRes));
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked)
        {
            Marcado = @checked;
            if (@checked && Exclusivo) _menu.MarcarExclusivo(this);
            return this;
        }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetActionView(int resId) => SetActionView(LayoutInflater.From(_menu.Context).Inflate(resId, null));
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
        public IMenuItem SetIntent(Intent intent) { Intent = intent; return this; }
        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener) { _onClick = menuItemClickListener; return this; }
        public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener) { _onExpand = listener; return this; }
        public bool ExpandActionView()
        {
            // This stub expands any item that has an action view, while Android only expands items
            // whose ShowAsAction includes CollapseActionView.
            if (ActionView == null || IsActionViewExpanded) return false;
            if (_onExpand != null && !_onExpand.OnMenuItemActionExpand(this)) return false;
            IsActionViewExpanded = true;
            (ActionView as ICollapsibleActionView)?.OnActionViewExpanded();
            return true;
        }
        public bool CollapseActionView()
        {
            if (!IsActionViewExpanded) return false;
            if (_onExpand != null && !_onExpand.OnMenuItemActionCollapse(this)) return false;
            IsActionViewExpanded = false;
            (ActionView as ICollapsibleActionView)?.OnActionViewCollapsed();
            return true;
        }

        /// <summary>
        /// The item is chosen: its own listener first, then the menu's owner; an intent is started when nothing handled it.
        /// An item shown as collapseActionView then expands its action view (MenuBuilder.performItemAction).
        /// </summary>
        public bool Executar()
        {
            if (!IsEnabled) return false;
            // A checkable item is toggled here before its listeners run, or set when exclusive;
            // Android leaves the check state for the app to change.
            if (IsCheckable) SetChecked(Exclusivo || !Marcado);
            var feito = Invocar();
            if ((ShowAsAction & ShowAsAction.CollapseActionView) != 0 && ActionView != null) feito |= ExpandActionView();
            return feito;
        }

        bool Invocar()
        {
            if (_onClick != null && _onClick.OnMenuItemClick(this)) return true;
            if (_menu.Selecionar(this)) return true;
            if (Intent != null) { _menu.Context.StartActivity(Intent); return true; }
            return false;
        }

        public override string ToString() => TitleFormatted?.ToString();
    }
}
