/*
 * Carries EdicaoResultadoAtendimentoParametros across an Intent. AtribuirAoIntentBundle writes
 * each field as an extra and Make rebuilds the parameters from those extras, so both methods must
 * keep using the same keys.
 */
using Android.Content;
using Core.Agenda.UI;
using Newtonsoft.Json;

namespace App.Droid.Agenda
{
    public static class EdicaoResultadoAtendimentoParametrosExtensions
    {
        /// <summary>
        /// Both methods share these keys, and changing one side alone breaks the round trip.
        /// </summary>
        private const string ChaveAtendimentoId = "AtendimentoId";
        private const string ChavePedidoId = "PedidoId";
        private const string ChaveEventoId = "EventoId";
        private const string ChaveEhFluxoDeRegistrarMotivoDoCancelamento = "EhFluxoDeRegistrarMotivoDoCancelamento";
        private const string ChaveItemProgramado = "ItemProgramado";
        
        public static void AtribuirAoIntentBundle(this EdicaoResultadoAtendimentoParametros parametros, Intent intent)
        {
            intent.PutExtra(ChaveAtendimentoId, parametros.AtendimentoId);
            intent.PutExtra(ChavePedidoId, parametros.PedidoId);
            intent.PutExtra(ChaveEventoId, parametros.EventoId);
            intent.PutExtra(ChaveEhFluxoDeRegistrarMotivoDoCancelamento, parametros.EhFluxoDeRegistrarMotivoDoCancelamento);
            // ItemProgramado travels as a JSON string, which Make deserializes back into
            // ItemProgramadoAgendaViewState.
            intent.PutExtra(ChaveItemProgramado, JsonConvert.SerializeObject(parametros.ItemProgramado));
        }

        public static EdicaoResultadoAtendimentoParametros Make(this Intent intent)
        {
            // Absent extras fall back to 0 and false. For example, an intent built without
            // AtribuirAoIntentBundle yields three ids of 0 and a false flag.
            var atendimentoId = intent.GetIntExtra(ChaveAtendimentoId, 0);
            var pedidoId = intent.GetIntExtra(ChavePedidoId, 0);
            var eventoId = intent.GetIntExtra(ChaveEventoId, 0);
            var ehFluxoDeRegistrarMotivoDoCancelamento = intent.GetBooleanExtra(ChaveEhFluxoDeRegistrarMotivoDoCancelamento, false);
            // A missing ItemProgramado string becomes an empty string because
            // JsonConvert.DeserializeObject throws on null input.
            var itemProgramado = JsonConvert.DeserializeObject<ItemProgramadoAgendaViewState>(intent.GetStringExtra(ChaveItemProgramado) ?? string.Empty);
            return new EdicaoResultadoAtendimentoParametros(atendimentoId, pedidoId, eventoId, ehFluxoDeRegistrarMotivoDoCancelamento, itemProgramado);
        }
    }
}
