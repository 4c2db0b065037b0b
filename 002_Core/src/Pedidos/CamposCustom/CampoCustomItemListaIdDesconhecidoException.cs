/*
 * Raised when a list field value points to an option ID absent from the field's loaded options;
 * the message names the field and both IDs.
 */
using System;

namespace Core.Pedidos.CamposCustom
{
    public class CampoCustomItemListaIdDesconhecidoException : Exception
    {
        public CampoCustomItemListaIdDesconhecidoException(
            CampoCustom campoCustom, int itemListaId)
            :base(ObterMensagem(campoCustom, itemListaId))
        { }

        private static string ObterMensagem(CampoCustom campoCustom, int itemListaId)
        {
            return $"Campo extra {campoCustom.Nome} ({campoCustom.ID}) não possui o item lista {itemListaId}";
        }
    }
}
