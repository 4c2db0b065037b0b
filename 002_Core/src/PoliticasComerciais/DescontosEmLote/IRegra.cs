/*
 * One rule of a policy: scope, discount type and minimum type, editability, flex-balance movement,
 * product filters and tiered discounts. MovimentaSaldoFlex is the only settable member.
 */
using Core.Infraestrutura;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public interface IRegra
    {
        int ID { get; }
        TipoEscopo Escopo { get; }
        TipoDesconto TipoDesconto { get; }
        TipoMinimo TipoMinimo { get; }
        bool Editavel { get; }
        int EmpresaID { get; }
        int PoliticaID { get; }
        bool Excluido { get; }
        bool MovimentaSaldoFlex { get; set; }
        IEnumerable<IFiltroStruct> Filtro { get; }
        IEnumerable<IEscalonamentoStruct> Escalonamento { get; }
    }
}
