// Stand-in for Google.Android.Material.BottomSheet.BottomSheetDialog (material): a dialog whose content sits in a
// bottom sheet (a FrameLayout in a CoordinatorLayout, with a BottomSheetBehavior), shown expanded.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : Dialog
    {
        BottomSheetBehavior _comportamento;

        protected BottomSheetDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public BottomSheetDialog(Context context) : base(context) { }
        public BottomSheetDialog(Context context, int theme) : base(context, theme) { }

        /// <summary>
        /// Null until SetContentView runs, whereas the material dialog creates its container and
        /// behavior the first time its behavior is requested.
        /// </summary>
        public BottomSheetBehavior Behavior => _comportamento;
        public bool DismissWithAnimation { get; set; }

        public override void SetContentView(View view) => base.SetContentView(Embrulhar(view));
        public override void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));

        View Embrulhar(View conteudo)
        {
            var coordenador = new CoordinatorLayout(Context);
            var folha = new FrameLayout(Context) { Id = IdDe("design_bottom_sheet") };
            _comportamento = new BottomSheetBehavior { State = BottomSheetBehavior.StateExpanded };
            var lp = new CoordinatorLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                Gravity = (int)(GravityFlags.CenterHorizontal | GravityFlags.Top),
                Behavior = _comportamento
            };
            coordenador.AddView(folha, lp);
            folha.AddView(conteudo);
            BottomSheetBehavior.From(folha);
            return coordenador;
        }

        static int IdDe(string nome)
        {
            int id = global::Android.Host.Recursos.Id("id", nome);
            return id == 0 ? View.NoId : id;
        }
    }
}
