/*
 * Pairs a discount label with its value, both as display text, for one entry of a discount list.
 */
namespace Core.Pedidos.DetalheItemOnline.Models
{
    public class DetalheItemDescontoModel
    {
        public string DescontoLabel { get; set; }
        public string DescontoValor { get; set; }
    }
}
