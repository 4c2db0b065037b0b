/*
 * A header row in the option list. Its title also serves as Text, and it carries the options
 * listed beneath it.
 */
using System.Collections.Generic;

namespace App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo
{
    public class SectionModel : BaseOptionModel
    {
        public string SectionTitle;
        public List<OptionModel> Options;

        public SectionModel(string sectionTitle, List<OptionModel> options): base(sectionTitle)
        {
            SectionTitle = sectionTitle;
            Options = options;
        }
    }
}
