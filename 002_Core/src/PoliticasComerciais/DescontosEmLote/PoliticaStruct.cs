/*
 * Plain mutable IPolitica implementation holding identity, name, validity dates, highlight and
 * promotion flags, owner ids, a deletion flag, a creation date and the rule list.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class PoliticaStruct: IPolitica
    {
        public int ID { get; set; }

        public string Nome { get; set; }

        public System.DateTime DataInicial { get; set; }

        public System.DateTime DataFinal { get; set; }

        public bool Destaque { get; set; }

        public bool Promocao { get; set; }

        public int EmpresaID { get; set; }

        public int RepresentadaID { get; set; }

        public bool Excluido { get; set; }

        public System.DateTime DataCriacao { get; set; }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<IRegra> Regras { get; set; }
    }
}
