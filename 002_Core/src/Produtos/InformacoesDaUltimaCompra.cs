/*
 * Plain data holder for a product's last purchase: the order and order item, when it happened, the
 * quantity, a number and the final price; it has no behavior of its own.
 */
using System;

namespace Core.Produtos
{
    public class InformacoesDaUltimaCompra
    {
        public int PedidoID 
        { 
            get; 
            set; 
        }

        public int ProdutoID 
        { 
            get; 
            set; 
        }

        public int ItemPedidoID
        {
            get; 
            set;
        }

        public DateTime Data
        { 
            get; 
            set; 
        }

        public decimal Quantidade 
        { 
            get; 
            set; 
        }

        public int Numero
        {
            get; 
            set; 
        }

        public decimal PrecoFinal
        {
            get; 
            set;
        }


    }
}
