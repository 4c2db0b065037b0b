// Stand-in for Android.Content.Res.ColorStateList (Mono.Android): colours by view state (a res/color selector or one colour).
using System;
using System.Linq;
using Android.Host;

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        readonly int[][] estados;
        readonly int[] cores;

        public ColorStateList(int[][] states, int[] colors)
        {
            estados = states;
            cores = colors;
        }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });

        /// <summary>The list of a color resource: its selector file, or its single colour.</summary>
        internal static ColorStateList DoRecurso(int id)
        {
            var xml = Recursos.Xml(id);
            if (xml == null) return ValueOf(new Android.Graphics.Color(Recursos.Cor(id)));
            var itens = Recursos.CoresDoSeletor(xml);
            return new ColorStateList(itens.Select(i => i.Estados).ToArray(), itens.Select(i => i.Cor).ToArray());
        }

        public int DefaultColor
        {
            get
            {
                for (int i = 0; i < estados.Length; i++)
                    if (estados[i].Length == 0) return cores[i];
                return cores.Length > 0 ? cores[0] : 0;
            }
        }

        public bool IsStateful => estados.Any(e => e.Length > 0);

        /// <summary>The colour of the first item whose states all match (a negative id means the state must be off).</summary>
        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            stateSet ??= new int[0];
            for (int i = 0; i < estados.Length; i++)
                if (estados[i].All(s => s > 0 ? stateSet.Contains(s) : !stateSet.Contains(-s))) return cores[i];
            return defaultColor;
        }

        public ColorStateList WithAlpha(int alpha)
            => new ColorStateList(estados, cores.Select(c => (c & 0x00FFFFFF) | (alpha << 24)).ToArray());

        public override string ToString() => $"ColorStateList{{DefaultColor=#{(uint)DefaultColor:X8}}}";
    }
}
