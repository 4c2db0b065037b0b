/*
 * Starts the order-item editing screen through an ActivityResultLauncher, so its result returns to
 * that launcher's callback. Both Apresentar overloads store the order model in a static field and
 * build the same intent. They differ only in whether the model is passed in directly or taken from
 * a catalog controller, which is also kept statically. Static fields outlive the activity, so
 * LimparEstaticoEvitarVazamentoDeMemoria exists to release the controller.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.Activity.Result;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Produtos;

namespace App.Droid.Pedidos.EdicaoItemPedidoPacote
{
    public static class EdicaoItemPedidoApresentar
    {      
        public static ModeloPedido ModeloPedidoCarregamento;
        public static ModeloItemPedido ModeloItemPedidoParaNovaTela;
        public static CatalogoProdutosController CatalogoController { get; private set; }

        #region Métodos Apresentar

        /// <summary>
        /// This overload leaves CatalogoController as set by any earlier call.
        /// </summary>
        public static void Apresentar(AppCompatActivity activity, ActivityResultLauncher activityResultLauncher, ParametrosEdicaoItemPedido parametros, ModeloPedido modeloPedido)
        {
            ModeloPedidoCarregamento = modeloPedido;
            var intent = ObterIntentEdicaoItemPedido(activity, parametros, typeof(EdicaoItemPedido));
            activityResultLauncher.Launch(intent);
        }

        public static void Apresentar(AppCompatActivity activity, ActivityResultLauncher activityResultLauncher, ParametrosEdicaoItemPedido parametros, CatalogoProdutosController catalogoController)
        {
            CatalogoController = catalogoController;
            ModeloPedidoCarregamento = catalogoController.ObterModeloPedido();

            var intent = ObterIntentEdicaoItemPedido(activity, parametros, typeof(EdicaoItemPedido));
            activityResultLauncher.Launch(intent);
        }

        #endregion

        /// <summary>
        /// Extras use literal string keys, so the receiving screen must read them with the same
        /// names and types. QtdeJaAdicionada is cast to double, so it must be read as a double
        /// extra.
        /// </summary>
        private static Android.Content.Intent ObterIntentEdicaoItemPedido(Android.App.Activity activity, ParametrosEdicaoItemPedido parametros, Type type)
        {
            var intent = new Intent(activity, type);
            intent.PutExtra("RegistroID", parametros.RegistroID);
            intent.PutExtra("ProdutoID", parametros.ProdutoID);
            intent.PutExtra("RepresentadaID", parametros.RepresentadaID);
            intent.PutExtra("PedidoID", parametros.PedidoID);
            intent.PutExtra("AceitarQuantidadeZero", parametros.AceitarQuantidadeZero);
            intent.PutExtra("MostrarGrades", parametros.MostrarGrades);
            intent.PutExtra("ItemPedidoSerialized", parametros.ItemPedidoSerialized);
            intent.PutExtra("PercentualDeDescontosDasPromocoes", parametros.PercentualDeDescontosDasPromocoes);
            intent.PutExtra("MensagemDaGrade", parametros.MensagemDaGrade);
            intent.PutExtra("QtdeJaAdicionada", (double)parametros.QtdeJaAdicionada);
            intent.PutExtra("NaoPermiteDuplicarItensNoPedido", parametros.NaoPermiteDuplicarItensNoPedido);
            intent.PutExtra("GrupoGrade", parametros.GrupoGrade);

            return intent;
        }

        /// <summary>
        /// Only the controller is cleared. ModeloPedidoCarregamento and
        /// ModeloItemPedidoParaNovaTela keep their references.
        /// </summary>
        public static void LimparEstaticoEvitarVazamentoDeMemoria()
        {
            CatalogoController = null;
        }
    }
}
