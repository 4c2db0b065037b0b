using System;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    /// <summary>
    /// Policy with its discount rules, as the calculator uses it.
    /// </summary>
    public class PoliticaDeDescontoStruct
    {
        public int ContaId { get; set; }
        public int RepresentadaId { get; set; }
        public int PoliticaId { get; set; }
        public string Nome { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public bool Ativo { get; set; }
        public bool Excluido { get; set; }
        /// <summary>
        /// Ordering key for policies.
        /// </summary>
        public int Ordem { get; set; }
        public List<RegraDeDescontoStruct> Regras { get; set; }

        /// <summary>
        /// Serve para armazenar a data da última vez que a política foi alterada.
        /// </summary>
        public DateTime UltimaAlteracao { get; set; }
    }
}
