// Stand-in for AndroidX.Fragment.App.FragmentManager (androidx.fragment): the fragments of an activity (or of a parent
// fragment), their transactions and back stack; keeps every fragment in step with its host's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        readonly List<Fragment> adicionados = new List<Fragment>();
        readonly List<BackStackRecord> pilha = new List<BackStackRecord>();
        readonly List<BackStackRecord> pendentes = new List<BackStackRecord>();
        readonly FragmentActivity atividade;
        int estado;
        int proximoIndice;

        internal FragmentManager(FragmentActivity atividade) { this.atividade = atividade; }

        internal FragmentManager(Fragment pai)
        {
            Pai = pai;
            estado = Math.Min(pai.Estado, Fragment.Criado);
        }

        internal Fragment Pai { get; }
        internal FragmentActivity Atividade => atividade ?? Pai?.Activity;
        internal int EstadoDoHost => estado;

        public IList<Fragment> Fragments => adicionados.ToList();
        public int BackStackEntryCount => pilha.Count;
        public bool IsDestroyed => estado == Fragment.Inicial && (Pai != null || atividade.IsDestroyed);
        public Fragment PrimaryNavigationFragment { get; set; }

        public event EventHandler BackStackChanged;

        public virtual FragmentTransaction BeginTransaction() => new BackStackRecord(this);

        /// <summary>
        /// Only added fragments are searched here and in FindFragmentByTag; the library also finds
        /// fragments that are still active but were removed or detached onto the back stack.
        /// </summary>
        public virtual Fragment FindFragmentById(int id)
        {
            for (int i = adicionados.Count - 1; i >= 0; i--)
                if (adicionados[i].Id == id) return adicionados[i];
            return null;
        }

        public virtual Fragment FindFragmentByTag(string tag)
        {
            if (tag == null) return null;
            for (int i = adicionados.Count - 1; i >= 0; i--)
                if (adicionados[i].Tag == tag) return adicionados[i];
            return null;
        }

        public virtual bool ExecutePendingTransactions()
        {
            bool fez = false;
            while (pendentes.Count > 0)
            {
                var registro = pendentes[0];
                pendentes.RemoveAt(0);
                registro.Executar();
                fez = true;
            }
            return fez;
        }

        public virtual void PopBackStack() => Android.Host.Dispositivo.Post(() => PopBackStackImmediate());
        public virtual void PopBackStack(string name, int flags) => Android.Host.Dispositivo.Post(() => PopBackStackImmediate(name, flags));

        public virtual bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (pilha.Count == 0) return false;
            var registro = pilha[pilha.Count - 1];
            pilha.RemoveAt(pilha.Count - 1);
            registro.Desfazer();
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public virtual bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            // A null name works differently from the library. With flags 0 this returns false and
            // pops nothing, where the library pops the top entry. With PopBackStackInclusive it
            // pops only the top entry, where the library clears the whole stack.
            int indice = name == null ? pilha.Count - 1 : pilha.FindLastIndex(r => r.Nome == name);
            if (indice < 0) return false;
            if ((flags & PopBackStackInclusive) == 0) indice++;
            if (indice >= pilha.Count) return false;
            while (pilha.Count > indice) PopBackStackImmediate();
            return true;
        }

        // ---- used by transactions and hosts ----

        internal void Agendar(BackStackRecord registro)
        {
            pendentes.Add(registro);
            Android.Host.Dispositivo.Post(() => ExecutePendingTransactions());
        }

        /// <summary>Drops a committed transaction that has not run yet (true when it was still pending).</summary>
        internal bool CancelarPendente(FragmentTransaction registro) => registro is BackStackRecord r && pendentes.Remove(r);

        internal int Empilhar(BackStackRecord registro)
        {
            pilha.Add(registro);
            // The event fires at commit, so a transaction queued with Commit is announced before
            // its operations run; the library notifies listeners after the operations have
            // executed.
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return proximoIndice++;
        }

        internal bool Tem(Fragment f) => adicionados.Contains(f);

        internal void Adicionar(Fragment f)
        {
            if (adicionados.Contains(f)) return;
            f.Gerenciador = this;
            f.Removido = false;
            adicionados.Add(f);
            f.MoverPara(AlvoDe(f));
            if (f.HasOptionsMenu && f.MenuVisibility) Atividade?.InvalidateOptionsMenu();
        }

        /// <summary>Takes a fragment out; one kept for the back stack only loses its view, the others are destroyed.</summary>
        internal void Remover(Fragment f, bool manter = false)
        {
            if (!adicionados.Remove(f)) return;
            f.Removido = true;
            f.MoverPara(manter ? Math.Min(f.Estado, Fragment.Criado) : Fragment.Inicial);
            if (f.HasOptionsMenu && f.MenuVisibility) Atividade?.InvalidateOptionsMenu();
            if (!manter) f.Gerenciador = null;
            if (PrimaryNavigationFragment == f) PrimaryNavigationFragment = null;
        }

        internal void MudarVisibilidade(Fragment f, bool esconder)
        {
            if (f.IsHidden == esconder) return;
            f.IsHidden = esconder;
            if (f.View != null) f.View.Visibility = esconder ? ViewStates.Gone : ViewStates.Visible;
            f.OnHiddenChanged(esconder);
            if (f.HasOptionsMenu && f.MenuVisibility) Atividade?.InvalidateOptionsMenu();
        }

        internal int AlvoDe(Fragment f)
        {
            int alvo = estado;
            if (f.DoLayout && alvo < Fragment.ComVista && alvo >= Fragment.Criado) alvo = Fragment.ComVista;
            return alvo;
        }

        /// <summary>Moves every fragment to follow its host (activity or parent fragment) into a new state.</summary>
        internal void MudarEstado(int novo)
        {
            estado = novo;
            if (novo >= Fragment.ComVista) ExecutePendingTransactions();
            var lista = novo > Fragment.Inicial ? adicionados.ToList() : Enumerable.Reverse(adicionados).ToList();
            foreach (var f in lista) f.MoverPara(AlvoDe(f));
            if (novo == Fragment.Inicial) { adicionados.Clear(); pilha.Clear(); pendentes.Clear(); }
        }

        /// <summary>The view a fragment's view goes into: by id in the parent fragment's view or the activity.</summary>
        internal ViewGroup AcharContainer(int id)
        {
            if (id == 0) return null;
            var achado = Pai != null ? Pai.View?.FindViewById(id) : Atividade?.FindViewById(id);
            return achado as ViewGroup;
        }

        internal IEnumerable<Fragment> ComMenu() =>
            adicionados.Where(f => f.Estado >= Fragment.ComVista && !f.IsHidden && f.MenuVisibility)
                .SelectMany(f => new[] { f }.Concat(f.FilhosSeHouver?.ComMenu() ?? Enumerable.Empty<Fragment>()));

        internal IEnumerable<Fragment> Todos() =>
            adicionados.SelectMany(f => new[] { f }.Concat(f.FilhosSeHouver?.Todos() ?? Enumerable.Empty<Fragment>()));

        /// <summary>Back: the deepest fragment manager with a back stack pops it.</summary>
        internal bool VoltarNaPilha()
        {
            var primario = PrimaryNavigationFragment;
            if (primario?.FilhosSeHouver != null && primario.FilhosSeHouver.VoltarNaPilha()) return true;
            return PopBackStackImmediate();
        }
    }
}
