/*
 * Maps one row of completed items through SQLite column attributes: client, colaborador, type,
 * motivo, description, optional result and date.
 */
using Core.Agenda;
using SQLite;
using System;

namespace Core.Clientes.Atendimentos
{
    public sealed class ItemRealizado
    {
        [Column("id")]
        public int Id { get; set; }

        [Column("entidade")]
        public int Entidade { get; set; }

        [Column("cliente_id")]
        public int ClienteId { get; set; }

        [Column("colaborador_id")]
        public int ColaboradorId { get; set; }

        [Column("tipo")]
        public int Tipo { get; set; }

        /// <summary>
        /// Casts the stored integer without a range check, so an unknown value gives an undefined
        /// enum member.
        /// </summary>
        public TiposDeEventoEnum TipoEnum => (TiposDeEventoEnum)Tipo;

        [Column("motivo")]
        public string Motivo { get; set; }

        [Column("descricao")]
        public string Descricao { get; set; } = String.Empty;

        [Column("resultado_id")]
        public int? ResultadoId { get; set; }

        /// <summary>
        /// The column named data is exposed as DataFim.
        /// </summary>
        [Column("data")]
        public DateTime? DataFim { get; set; }
    }
}
