// Stand-in for AndroidX.RecyclerView.Widget.DiffUtil (androidx.recyclerview): works out, from "same item" and "same
// contents" answers, which rows of an old list were removed, inserted or changed, and tells an adapter.
using System;
using System.Collections.Generic;

namespace AndroidX.RecyclerView.Widget
{
    public class DiffUtil : Java.Lang.Object
    {
        DiffUtil() { }

        public abstract class ItemCallback : Java.Lang.Object
        {
            public abstract bool AreItemsTheSame(Java.Lang.Object oldItem, Java.Lang.Object newItem);
            public abstract bool AreContentsTheSame(Java.Lang.Object oldItem, Java.Lang.Object newItem);
            public virtual Java.Lang.Object GetChangePayload(Java.Lang.Object oldItem, Java.Lang.Object newItem) => null;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract int OldListSize { get; }
            public abstract int NewListSize { get; }
            public abstract bool AreItemsTheSame(int oldItemPosition, int newItemPosition);
            public abstract bool AreContentsTheSame(int oldItemPosition, int newItemPosition);
            public virtual Java.Lang.Object GetChangePayload(int oldItemPosition, int newItemPosition) => null;
        }

        public static DiffResult CalculateDiff(Callback cb) => CalculateDiff(cb, true);

        /// <summary>Longest common run of "same item" pairs; the rest are removals and insertions, matched pairs with other contents are changes.</summary>
        public static DiffResult CalculateDiff(Callback cb, bool detectMoves)
        {
            int n = cb.OldListSize, m = cb.NewListSize;
            var mesmo = new bool[n, m];
            var comum = new int[n + 1, m + 1];
            for (int i = n - 1; i >= 0; i--)
                for (int j = m - 1; j >= 0; j--)
                {
                    mesmo[i, j] = cb.AreItemsTheSame(i, j);
                    comum[i, j] = mesmo[i, j] ? comum[i + 1, j + 1] + 1 : Math.Max(comum[i + 1, j], comum[i, j + 1]);
                }
            var ops = new List<(char Tipo, int Posicao, Java.Lang.Object Carga)>();
            int a = 0, b = 0, pos = 0;
            while (a < n || b < m)
            {
                if (a < n && b < m && mesmo[a, b] && comum[a, b] == comum[a + 1, b + 1] + 1)
                {
                    if (!cb.AreContentsTheSame(a, b)) ops.Add(('c', pos, cb.GetChangePayload(a, b)));
                    a++; b++; pos++;
                }
                else if (b >= m || a < n && comum[a + 1, b] >= comum[a, b + 1])
                {
                    ops.Add(('r', pos, null));
                    a++;
                }
                else
                {
                    ops.Add(('i', pos, null));
                    b++; pos++;
                }
            }
            return new DiffResult(ops);
        }

        public class DiffResult : Java.Lang.Object
        {
            readonly List<(char Tipo, int Posicao, Java.Lang.Object Carga)> ops;

            internal DiffResult(List<(char, int, Java.Lang.Object)> ops) { this.ops = ops; }

            public void DispatchUpdatesTo(RecyclerView.Adapter adapter)
            {
                // Each row is notified on its own; the library merges neighbouring operations of
                // one kind into range calls.
                foreach (var op in ops)
                {
                    if (op.Tipo == 'r') adapter.NotifyItemRemoved(op.Posicao);
                    else if (op.Tipo == 'i') adapter.NotifyItemInserted(op.Posicao);
                    else adapter.NotifyItemChanged(op.Posicao, op.Carga);
                }
            }
        }
    }
}
