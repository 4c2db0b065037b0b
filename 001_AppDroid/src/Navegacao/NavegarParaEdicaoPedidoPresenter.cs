/*
 * Builds and starts intents for the order editing screen and the order viewing screen, always
 * passing the order id as the "RegistroID" extra, with 0 when no id is given. Callers can start a
 * screen directly, hand the intent to their own launcher, or, for an online order, be sent to the
 * viewing screen instead. The overloads that wait for a result share CriarIntentDeEdicaoPedidos,
 * the only path that also sets "AbrirCatalogo".
 */
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Core.Pedidos;
using System;

namespace App.Droid.Navegacao
{
    public static class NavegarParaEdicaoPedidoPresenter
    {
        public static void Apresentar(Context context, int pedidoId = 0)
        {
            var intent = new Intent(context, typeof(Pedidos.EdicaoPedido));

            intent.PutExtra("RegistroID", pedidoId);

            context.StartActivity(intent);
        }

        public static void ApresentarPedidoDuplicado(Context context, NavegarParaEdicaoDePedidoDuplicadoEventArgs args)
        {
            var intent = new Intent(context, typeof(Pedidos.EdicaoPedido));
            // ClearTop makes an editing screen already running in this task receive the intent,
            // closing the activities above it, instead of stacking a second copy.
            intent.AddFlags(ActivityFlags.ClearTop);

            intent.PutExtra("RegistroID", args.PedidoId);
            intent.PutExtra("ExisteProdutosExcluidosNaoCopiados", args.ExisteProdutosExcluidosNaoCopiados);
            intent.PutExtra("ExisteClienteExcluidoNaoCopiado", args.ExisteClienteExcluidoNaoCopiado);

            context.StartActivity(intent);
        }

        public static void ApresentarParaObterResultado(FragmentActivity activity, Action<Intent> launcher, int pedidoId = 0, bool abrirCatalogoAposAbrirPedido = false)
        {
            var intent = CriarIntentDeEdicaoPedidos(activity, pedidoId, abrirCatalogoAposAbrirPedido);
            // The caller decides how the intent is launched, so result handling stays with the
            // caller.
            launcher.Invoke(intent);
        }

        [Obsolete("Remover esse método junto da antiga 'ListagemPedidos2'")]
        public static void ApresentarParaObterResultado(AppCompatActivity activity, int requestCode, int pedidoId = 0, bool abrirCatalogoAposAbrirPedido = false)
        {
            var intent = CriarIntentDeEdicaoPedidos(activity, pedidoId, abrirCatalogoAposAbrirPedido);
            activity.StartActivityForResult(intent, requestCode);
        }

        public static Intent CriarIntentDeEdicaoPedidos(Context context, int pedidoId = 0, bool abrirCatalogoAposAbrirPedido = false)
        {
            var intent = new Intent(context, typeof(Pedidos.EdicaoPedido));

            intent.PutExtra("RegistroID", pedidoId);
            intent.PutExtra("AbrirCatalogo", abrirCatalogoAposAbrirPedido);
            return intent;
        }

        public static void Apresentar(Context context, Pedido pedido)
        {
            // Online orders open in the viewing screen; any other order goes to editing with its
            // id.
            if (pedido.IsOnline)
            {
                ApresentarModoVisualizacao(context, pedido.ID);
                return;
            }

            Apresentar(context, pedido.ID);
        }

        public static void ApresentarModoVisualizacao(Context context, int pedidoId = 0)
        {
            var intent = new Intent(context, typeof(Pedidos.ModoVisualizacaoPedido));
            intent.PutExtra("RegistroID", pedidoId);

            context.StartActivity(intent);
        }
    }
}
