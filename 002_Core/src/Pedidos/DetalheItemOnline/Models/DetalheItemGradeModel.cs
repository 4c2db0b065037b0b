/*
 * Describes one grade row of an item detail as display text: its name, price and quantity, with a
 * profitability level and a flag for specific prices. DetalheItemOnlineModel holds a list of
 * these.
 */
namespace Core.Pedidos.DetalheItemOnline.Models
{
    using Core.Pedidos.Rentabilidade;

    public class DetalheItemGradeModel
    {
        public string Nome { get; set; }
        public RentabilidadeEnum TipoRentabilidade { get; set; }
        public string Preco { get; set; }
        public string Quantidade { get; set; }
        public bool PrecosEspecificos { get; set; }
    }
}
