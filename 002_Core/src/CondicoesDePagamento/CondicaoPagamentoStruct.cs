/*
 * In-memory ICondicaoPagamento that is not mapped to a table. The full constructor sets every
 * field. The short one sets only ID, name and deletion flag, leaving EmpresaID and RepresentadaID
 * at 0 and ValorMinimo null, so no minimum value appears in a formatted label.
 */
using Core.Empresas;

namespace Core.CondicoesDePagamento
{
    public class CondicaoPagamentoStruct : ICondicaoPagamento
    {
        public CondicaoPagamentoStruct(int ID, string Nome, int RepresentadaID, int EmpresaID, decimal? ValorMinimo, bool Excluido = false)
        {
            this.ID = ID;
            this.Nome = Nome;
            this.Excluido = Excluido;
            this.EmpresaID = EmpresaID;
            this.RepresentadaID = RepresentadaID;
            this.ValorMinimo = ValorMinimo;
        }

        public CondicaoPagamentoStruct(int ID, string Nome, bool Excluido = false)
        {
            this.ID = ID;
            this.Nome = Nome;
            this.Excluido = Excluido;
        }

        public int ID { get; set; }
        public string Nome { get; set; }
        public bool Excluido { get; set; }
        public int EmpresaID { get; set; }
        public int RepresentadaID { get; set; }
        public decimal? ValorMinimo { get; set; }
    }
}
