/*
 * An immutable set of parameters for editing one order item; every property is get-only and set
 * once in the constructor. The first six constructor arguments are required, and the rest are
 * optional. When left out, the string values are null, the two flags are false and PedidoID is 0,
 * so callers must handle null strings and a zero order ID.
 */
using Android.App;
using Android.Content;
using Core.Infraestrutura;

namespace App.Droid.Pedidos
{
    public class ParametrosEdicaoItemPedido
    {
        public int RegistroID { get; }
        public int ProdutoID { get; }
        public int RepresentadaID { get; }
        public int PedidoID { get; }
        public bool AceitarQuantidadeZero { get; }
        public bool MostrarGrades { get; }
        public string ItemPedidoSerialized { get; }
        public string PercentualDeDescontosDasPromocoes { get; }
        public string MensagemDaGrade { get; }
        public decimal QtdeJaAdicionada { get; }
        public bool NaoPermiteDuplicarItensNoPedido { get; }
        public string GrupoGrade { get; }

        /// <summary>
        /// pedidoId is the last optional argument, so callers that set only it need a named
        /// argument.
        /// </summary>
        public ParametrosEdicaoItemPedido(
            int registroId, 
            int produtoId, 
            int representadaId, 
            decimal qtdeJaAdicionada,
            bool naoPermiteDuplicarItensNoPedido,
            string grupoGrade,
            bool aceitarQuantidadeZero = false, 
            bool mostrarGrades = false, 
            string itemPedidoSerialized = null,
            string percentualDeDescontosDasPromocoes = null, 
            string mensagemDaGrade = null, 
            int pedidoId = 0)
        {
            RegistroID = registroId;
            ProdutoID = produtoId;
            RepresentadaID = representadaId;
            PedidoID = pedidoId;
            AceitarQuantidadeZero = aceitarQuantidadeZero;
            MostrarGrades = mostrarGrades;
            ItemPedidoSerialized = itemPedidoSerialized;
            PercentualDeDescontosDasPromocoes = percentualDeDescontosDasPromocoes;
            MensagemDaGrade = mensagemDaGrade;
            QtdeJaAdicionada = qtdeJaAdicionada;
            NaoPermiteDuplicarItensNoPedido = naoPermiteDuplicarItensNoPedido;
            GrupoGrade = grupoGrade;
        }
    }
}
