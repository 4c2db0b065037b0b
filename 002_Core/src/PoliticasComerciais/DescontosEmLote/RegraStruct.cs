/*
 * Mutable IRegra record describing a rule's scope, discount type, minimum type and flags. Filter
 * and tier entries are exposed as interface sequences, so FiltroStruct and EscalonamentoStruct
 * instances can be stored there.
 */
using Core.Infraestrutura;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class RegraStruct: IRegra
    {
        public int ID { get; set; }

        public TipoEscopo Escopo { get; set; }

        public TipoDesconto TipoDesconto { get; set; }

        public TipoMinimo TipoMinimo { get; set; }

        public bool Editavel { get; set; }

        public int EmpresaID { get; set; }

        public int PoliticaID { get; set; }

        public bool Excluido { get; set; }

        public bool MovimentaSaldoFlex { get; set; }

        public IEnumerable<IFiltroStruct> Filtro { get; set; }

        public IEnumerable<IEscalonamentoStruct> Escalonamento { get; set; }
    }
}
