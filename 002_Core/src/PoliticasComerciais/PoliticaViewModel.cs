/*
 * Screen model for one policy: a name, an optional id, and a list of rule view models whose button
 * states it can switch all at once.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais
{
    public class PoliticaViewModel
    {
        public string Nome { get; set; } = string.Empty;
        public IList<PoliticaRegraViewModel> Regras { get; } = new List<PoliticaRegraViewModel>();

        public PoliticaViewModel(string nome, int? politicaId = null)
        {
            Nome = nome;
            PoliticaId = politicaId;
        }

        public int? PoliticaId { get; set; }

        /// <summary>
        /// Returns this so the call can be chained after the rules are filled. An empty Regras list
        /// makes this a no-op.
        /// </summary>
        public PoliticaViewModel DesativarBotaoQuantidadeSugerivel()
        {
            foreach(var regra in Regras)
            {
                regra.DesativarBotaoQuantidadeSugerivel();
            }

            return this;
        }

        /// <summary>
        /// This method and the next one only touch rules already in Regras. A rule added afterwards
        /// keeps whatever value it already had.
        /// </summary>
        public void RegrasDesaparecerBotaoNavegarAdiante()
        {
            foreach (var regra in Regras)
            {
                regra.ApresentarBotaoNavegarAdiante = false;
            }
        }

        public void RegrasApresentarBotaoNavegarAdiante()
        {
            foreach (var regra in Regras)
            {
                regra.ApresentarBotaoNavegarAdiante = true;
            }
        }
    }
}
