/*
 * View model for one simple-list option, built from a stored CampoCustomItemLista or copied from
 * another select item.
 */
using System;
using Core.Infraestrutura;

namespace Core.Pedidos.CamposCustom
{
    public class CampoCustomListaItemViewModel : SelectItemViewModel
    {
        public CampoCustomListaItemViewModel(int id, string valor, int ordem, bool selecionado)
            : base(id, valor, ordem, selecionado)
        {
        }

        /// <summary>
        /// Internal copy constructor that rewraps an existing SelectItemViewModel as this type.
        /// </summary>
        internal CampoCustomListaItemViewModel(SelectItemViewModel viewModelOrigem)
            : base(viewModelOrigem)
        {
        }

        protected virtual string NãoFoiInformadoOTextoDoItem
            => "Não foi informado o valor para o item da lista simples";

        /// <summary>
        /// Copies ID, text, order and default flag one to one; a null option throws
        /// ArgumentNullException rather than producing an empty item.
        /// </summary>
        public static CampoCustomListaItemViewModel Make(
            CampoCustomItemLista itemLista)
        {
            if (itemLista == null)
            {
                throw new ArgumentNullException(nameof(itemLista),
                    $"Não foi possível criar o item de campo custom lista simples");
            }

            return new CampoCustomListaItemViewModel(
                id: itemLista.ID,
                valor: itemLista.Valor,
                ordem: itemLista.Ordem,
                selecionado: itemLista.Selecionado);
        }
    }
}
