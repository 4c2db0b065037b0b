// Stand-in for Android.Views.IMenu / IMenuItem / ISubMenu, ICollapsibleActionView and the menus' listeners (Mono.Android), with the string
// overloads Xamarin gives as extension methods.
using System;
using Android.Graphics.Drawables;
using Android.Runtime;
using Java.Lang;

namespace Android.Views
{
    /// <summary>
    /// Only part of Android's Menu is declared. Members such as AddIntentOptions, PerformShortcut
    /// and SetQwertyMode are absent.
    /// </summary>
    public interface IMenu : IJavaObject
    {
        IMenuItem Add(int titleRes);
        IMenuItem Add(ICharSequence title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, ICharSequence title);
        ISubMenu AddSubMenu(ICharSequence title);
        ISubMenu AddSubMenu(int groupId, int itemId, int order, ICharSequence title);
        void Clear();
        void Close();
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        bool HasVisibleItems { get; }
        void RemoveGroup(int groupId);
        void RemoveItem(int id);
        void SetGroupCheckable(int group, bool checkable, bool exclusive);
        void SetGroupEnabled(int group, bool enabled);
        void SetGroupVisible(int group, bool visible);
        bool PerformIdentifierAction(int id, MenuPerformFlags flags);
        int Size();
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
        ISubMenu SetHeaderTitle(ICharSequence title);
        ISubMenu SetIcon(int iconRes);
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        ICharSequence TitleFormatted { get; }
        ICharSequence TitleCondensedFormatted { get; }
        Drawable Icon { get; }
        View ActionView { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool IsActionViewExpanded { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        Android.Content.Intent Intent { get; }
        IMenuItem SetTitle(int title);
        IMenuItem SetTitle(ICharSequence title);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetActionView(int resId);
        IMenuItem SetActionView(View view);
        IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetIntent(Android.Content.Intent intent);
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
        IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);
        bool ExpandActionView();
        bool CollapseActionView();
    }

    public interface IMenuItemOnMenuItemClickListener : IJavaObject
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IMenuItemOnActionExpandListener : IJavaObject
    {
        bool OnMenuItemActionCollapse(IMenuItem item);
        bool OnMenuItemActionExpand(IMenuItem item);
    }

    /// <summary>An action view told when its menu item expands or collapses it (SearchView).</summary>
    public interface ICollapsibleActionView : IJavaObject
    {
        void OnActionViewCollapsed();
        void OnActionViewExpanded();
    }

    [Flags]
    public enum MenuPerformFlags { None = 0, PerformNoClose = 1, AlwaysPerformClose = 2 }

    public static class IMenuExtensions
    {
        public static IMenuItem Add(this IMenu menu, string title) => menu.Add(title?.ToCharSequence());
        public static IMenuItem Add(this IMenu menu, int groupId, int itemId, int order, string title)
            => menu.Add(groupId, itemId, order, title?.ToCharSequence());
        public static ISubMenu AddSubMenu(this IMenu menu, string title) => menu.AddSubMenu(title?.ToCharSequence());
    }

    public static class IMenuItemExtensions
    {
        public static IMenuItem SetTitle(this IMenuItem item, string title) => item.SetTitle(title?.ToCharSequence());
    }
}
