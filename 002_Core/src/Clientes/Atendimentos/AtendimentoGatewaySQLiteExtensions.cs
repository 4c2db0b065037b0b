using Core.Agenda;
using Core.Infraestrutura;
using SQLite;

namespace Core.Clientes.Atendimentos
{
    internal static partial class AtendimentoGatewaySQLiteExtensions
    {
        /// <summary>
        /// Keeps only contacts of the chosen staff; a null or empty list adds no condition, as in
        /// the LINQ twin of EventoGateway.
        /// </summary>
        private static TableQuery<Atendimento> FiltrarPorResponsavel(this TableQuery<Atendimento> query, FiltroDaAgenda filtro)
        {
            if (filtro.IdDosResponsaveis == null || filtro.IdDosResponsaveis.None()) return query;
            return query.Where(e => filtro.IdDosResponsaveis.Contains(e.ColaboradorId));
        }
    }
}
