/*
 * Event data for a click on a rule card, carrying the policy and the rule that card was showing
 * when the click happened.
 */
using System;

using Core.PoliticasComerciais;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaRegraCardNavegarAdianteEventArgs : EventArgs
    {
        public PoliticaRegraCardNavegarAdianteEventArgs(PoliticaViewModel politica, PoliticaRegraViewModel regra)
        {
            PoliticaViewModel = politica;
            PoliticaRegraViewModel = regra;
        }

        public PoliticaViewModel PoliticaViewModel { get; set; }

        public PoliticaRegraViewModel PoliticaRegraViewModel { get; set; }
    }
}
