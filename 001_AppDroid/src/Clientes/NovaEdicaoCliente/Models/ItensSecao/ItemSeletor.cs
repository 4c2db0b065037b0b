/*
 * Data for a selector item: display strings, a required flag, two action indexes (one for
 * clearing), the current selection as OptionModel entries, and a ClasseDeDado string.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using System.Collections.Generic;

namespace App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao
{
    public class ItemSeletor : BaseItemEdicaoCliente
    {
        public string Label { get; set; }
        public string Placeholder { get; set; }
        public bool Obrigatorio { get; set; }
        public IndiceAcaoEdicaoCliente IndiceAcao { get; set; }
        public IndiceAcaoEdicaoCliente IndiceAcaoLimpar { get; set; }
        public List<OptionModel> ItensSelecionados { get; set; }
        public string ClasseDeDado { get; set; }
        public string MensagemErro { get; set; }
    }
}
