// Stand-in for Android.Widget.ArrayAdapter and ArrayAdapter<T> (Mono.Android): keeps its items, shows each one's
// ToString() in a TextView of the given row layout, and filters them by prefix like Android's ArrayFilter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        internal const int IdText1 = 0x01020014; // android.R.id.text1, the label of the framework's row layouts

        List<object> _itens;
        List<object> _originais; // the full list while a filter shows only part of it
        readonly int _campoId;
        int _recurso;
        int _recursoSuspenso;
        bool _notificarAoMudar = true;
        Filter _filtro;

        protected ArrayAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _itens = new List<object>(); }
        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, (IEnumerable)null) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, (IEnumerable)null) { }
        public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, (IEnumerable)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects) : this(context, resource, textViewResourceId, (IEnumerable)objects) { }
        public ArrayAdapter(Context context, int resource, Java.Lang.Object[] objects) : this(context, resource, 0, (IEnumerable)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, Java.Lang.Object[] objects) : this(context, resource, textViewResourceId, (IEnumerable)objects) { }

        private protected ArrayAdapter(Context context, int resource, int textViewResourceId, IEnumerable objects)
        {
            Context = context;
            _recurso = _recursoSuspenso = resource;
            _campoId = textViewResourceId;
            _itens = objects == null ? new List<object>() : objects.Cast<object>().ToList();
        }

        public Context Context { get; }
        public override int Count => _itens.Count;
        public override long GetItemId(int position) => position;
        public override Java.Lang.Object GetItem(int position) => ObjetoJava.Embrulhar(_itens[position]);
        internal object Item(int position) => _itens[position];

        public virtual int GetPosition(Java.Lang.Object item) => _itens.IndexOf(ObjetoJava.Desembrulhar(item));
        internal int Posicao(object item) => _itens.IndexOf(item);

        public virtual void Add(Java.Lang.Object @object) => Mudar(l => l.Add(ObjetoJava.Desembrulhar(@object)));
        public virtual void AddAll(ICollection collection) => Mudar(l => l.AddRange(collection.Cast<object>()));
        public virtual void Insert(Java.Lang.Object @object, int index) => Mudar(l => l.Insert(index, ObjetoJava.Desembrulhar(@object)));
        public virtual void Remove(Java.Lang.Object @object) => Mudar(l => l.Remove(ObjetoJava.Desembrulhar(@object)));
        public virtual void Clear() => Mudar(l => l.Clear());
        public void SetNotifyOnChange(bool notifyOnChange) => _notificarAoMudar = notifyOnChange;

        internal void Mudar(Action<List<object>> mudanca)
        {
            mudanca(_originais ?? _itens);
            if (_notificarAoMudar) NotifyDataSetChanged();
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
            _notificarAoMudar = true;
        }

        public virtual void SetDropDownViewResource(int resource) => _recursoSuspenso = resource;

        public override View GetView(int position, View convertView, ViewGroup parent)
            => CriarViewDoRecurso(position, convertView, parent, _recurso);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            => CriarViewDoRecurso(position, convertView, parent, _recursoSuspenso);

        View CriarViewDoRecurso(int position, View convertView, ViewGroup parent, int recurso)
        {
            var view = convertView ?? Inflar(Context, recurso, parent);
            var texto = _campoId == 0 ? view as TextView : view.FindViewById<TextView>(_campoId);
            if (texto == null)
                throw new IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            var item = _itens[position];
            // A null item shows as the text "null" here, whereas Android's ArrayAdapter calls
            // toString() on it and throws.
            if (item is ICharSequence cs) texto.TextFormatted = cs;
            else texto.Text = item?.ToString() ?? "null";
            return view;
        }

        // The framework's row layouts (android.R.layout.simple_list_item_1 & co.) are a single TextView with id text1;
        // the app's own layouts are inflated.
        internal static View Inflar(Context context, int recurso, ViewGroup parent)
        {
            // Unlike Android, which inflates the framework layout, this stub substitutes a bare
            // TextView with id text1 for any framework resource id, so that layout's other views
            // and styling are absent.
            if ((recurso >> 24) == 0x01)
                return new TextView(context) { Id = IdText1 };
            return LayoutInflater.From(context).Inflate(recurso, parent, false);
        }

        public virtual Filter Filter => _filtro ??= new FiltroDoArray(this);

        // Android's ArrayFilter: keeps the items whose text, or one of its words, starts with the typed prefix.
        sealed class FiltroDoArray : Filter
        {
            readonly ArrayAdapter _adaptador;
            List<object> _resultado;

            public FiltroDoArray(ArrayAdapter adaptador) { _adaptador = adaptador; }

            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                _adaptador._originais ??= new List<object>(_adaptador._itens);
                var originais = new List<object>(_adaptador._originais);
                var prefixo = constraint?.ToString().ToLowerInvariant();
                var lista = string.IsNullOrEmpty(prefixo)
                    ? originais
                    : originais.Where(v =>
                    {
                        var texto = (v?.ToString() ?? "").ToLowerInvariant();
                        return texto.StartsWith(prefixo) || texto.Split(' ').Any(p => p.StartsWith(prefixo));
                    }).ToList();
                _resultado = lista;
                return new FilterResults { Count = lista.Count };
            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {
                _adaptador._itens = _resultado ?? new List<object>();
                if (results.Count > 0) _adaptador.NotifyDataSetChanged();
                else _adaptador.NotifyDataSetInvalidated();
            }
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        protected ArrayAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, 0, (IEnumerable)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, (IEnumerable)objects) { }
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, 0, (IEnumerable)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, (IEnumerable)objects) { }

        public new T GetItem(int position) => (T)Item(position);
        public int GetPosition(T item) => Posicao(item);
        public void Add(T @object) => Mudar(l => l.Add(@object));
        public void AddAll(ICollection<T> collection) => Mudar(l => l.AddRange(collection.Cast<object>()));
        public void Insert(T @object, int index) => Mudar(l => l.Insert(index, @object));
        public void Remove(T @object) => Mudar(l => l.Remove(@object));
    }
}
