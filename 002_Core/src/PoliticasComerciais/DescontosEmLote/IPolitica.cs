/*
 * A commercial discount policy: validity dates, highlight and promotion flags, owning company and
 * represented firm, a deleted flag, creation date, and its rules.
 */
using Core.Infraestrutura;
using System;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public interface IPolitica
    {
        int ID { get; }
        string Nome { get; }
        DateTime DataInicial { get; }
        DateTime DataFinal { get; }
        bool Destaque { get; }
        bool Promocao { get; }
        int EmpresaID { get; }
        int RepresentadaID { get; }
        bool Excluido { get; }
        DateTime DataCriacao { get; }
        List<IRegra> Regras { get; }
    }
}
