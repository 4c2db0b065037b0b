// Stand-in for AndroidX.AppCompat.Widget.SearchView (androidx.appcompat): keeps the query text and hint; SetQuery raises
// QueryTextChange (and QueryTextSubmit when submitting); closing clears the query and raises Close; as a menu item's
// collapsible action view it opens when expanded and is cleared and iconified when collapsed.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
    public class SearchView : LinearLayoutCompat, ICollapsibleActionView
    {
        string consulta = "";
        string consultaAnterior;   // the query last reported (null before the first change), as mOldQueryText
        bool iconificadoPorPadrao = true;
        IOnQueryTextListener ouvinte;

        public SearchView(Context context) : base(context) { Iconified = true; }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var dica = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "queryHint");
            if (!string.IsNullOrEmpty(dica)) QueryHint = Android.Host.Recursos.Resolver(dica);
            if (attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "iconifiedByDefault") == "false") iconificadoPorPadrao = false;
            Iconified = iconificadoPorPadrao;
        }
        public SearchView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected SearchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler<CloseEventArgs> Close;

        public string QueryHint { get; set; }
        public string Query => consulta;
        public bool Iconified { get; set; }
        public bool SubmitButtonEnabled { get; set; }
        public int MaxWidth { get; set; }
        public int ImeOptions { get; set; }
        public int InputType { get; set; }

        public bool IsIconfiedByDefault => iconificadoPorPadrao;
        public void SetIconifiedByDefault(bool iconified) => iconificadoPorPadrao = iconified;
        public void SetOnQueryTextListener(IOnQueryTextListener listener) => ouvinte = listener;

        /// <summary>The user types (or the app sets) the query; submit runs the search as the keyboard's search key does.</summary>
        public void SetQuery(string query, bool submit)
        {
            TextoMudou(query ?? "");
            if (submit && consulta.Length > 0)
            {
                bool tratado = ouvinte?.OnQueryTextSubmit(consulta) ?? false;
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(tratado, consulta));
            }
        }

        /// <summary>The field's text is set: QueryTextChange when it differs from the query last reported.</summary>
        void TextoMudou(string novo)
        {
            consulta = novo;
            if (novo != consultaAnterior)
            {
                bool tratado = ouvinte?.OnQueryTextChange(consulta) ?? false;
                QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(tratado, consulta));
            }
            consultaAnterior = novo;
        }

        /// <summary>The user taps the close (X) button: the query is cleared, and an iconified-by-default view closes.</summary>
        public void PerformClose()
        {
            var args = new CloseEventArgs(false);
            Close?.Invoke(this, args);
            if (args.Handled) return;
            SetQuery("", false);
            if (iconificadoPorPadrao) Iconified = true;
        }

        /// <summary>Its menu item expands it: the field is emptied (a first QueryTextChange "") and opens (not iconified).</summary>
        public void OnActionViewExpanded()
        {
            TextoMudou("");
            Iconified = false;
        }

        /// <summary>Its menu item collapses it: the query is cleared (QueryTextChange) and it goes back to its icon.</summary>
        public void OnActionViewCollapsed()
        {
            SetQuery("", false);
            Iconified = true;
        }

        public interface IOnQueryTextListener : IJavaObject
        {
            bool OnQueryTextChange(string newText);
            bool OnQueryTextSubmit(string query);
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
            public bool Handled { get; set; }
            public string Query { get; }
        }

        public class CloseEventArgs : EventArgs
        {
            public CloseEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }
}
