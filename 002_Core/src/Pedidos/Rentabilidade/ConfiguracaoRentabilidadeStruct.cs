/*
 * In-memory implementation of IConfiguracaoRentabilidadeStruct that is not mapped to the database
 * table.
 */
namespace Core.Pedidos.Rentabilidade
{
    public class ConfiguracaoRentabilidadeStruct : IConfiguracaoRentabilidadeStruct
    {
        public int ID { get; set; }

        public decimal FaixaOtimo { get; set; }

        public decimal FaixaBom { get; set; }

        public decimal FaixaRegular { get; set; }

        public TipoRentabilidadeEnum Tipo { get; set; }

        /// <summary>
        /// Unlike the other properties, BloquearItensRuins can only be set through the constructor.
        /// </summary>
        public bool BloquearItensRuins { get; private set; }

        public int RepresentadaID { get; set; }

        /// <summary>
        /// Every argument is optional, so new ConfiguracaoRentabilidadeStruct() has ID 0, Tipo
        /// Desativada, zero bands and no blocking, which ConfiguracaoRentabilidadeEntity reports as
        /// inactive.
        /// </summary>
        public ConfiguracaoRentabilidadeStruct(int id = 0, int representadaId = 0, TipoRentabilidadeEnum tipo = TipoRentabilidadeEnum.Desativada, 
                                               decimal faixaOtimo = 0, decimal faixaBom = 0, decimal faixaRegular = 0,
                                               bool bloquearItensRuins = false)
        {
            ID = id;
            FaixaOtimo = faixaOtimo;
            FaixaBom = faixaBom;
            FaixaRegular = faixaRegular;
            RepresentadaID = representadaId;
            Tipo = tipo;
            BloquearItensRuins = bloquearItensRuins;
        }
    }
}
