/*
 * Maps a client's bill record to the local SQLite table and to its JSON sync fields, with due
 * date, optional payment date, document number, notes, amount and a soft-delete flag.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Core.Clientes.Titulos
{
	[Table("vendas_titulovencido")]
	[JsonObject(MemberSerialization.OptIn)]
	public class TituloVencido : ModelBase, ITituloVencido
	{
		[Column("cliente_id")]
		[JsonProperty("cliente_id")]
		[ReferenciaModel(typeof(Cliente))]
		public int ClienteID { get; set; }

		[Column("empresa_id")]
		[JsonProperty("empresa_id")]
		[ReferenciaModel(typeof(Empresa))]
		public int EmpresaID { get; set; }

		/// <summary>
		/// The gateway compares this against today: a date before today counts as overdue, today or
		/// later counts as open.
		/// </summary>
		[Column("data_vencimento")]
		[JsonProperty("data_vencimento")]
		public DateTime DataVencimento { get; set; }

		/// <summary>
		/// Null when no payment date is recorded.
		/// </summary>
		[Column("data_pagamento")]
		[JsonProperty("data_pagamento")]
		public DateTime? DataPagamento { get; set; }

		[Column("numero_documento")]
		[JsonProperty("numero_documento")]
		public string NumeroDocumento { get; set; }

		[Column("observacao")]
		[JsonProperty("observacao")]
		public string Observacao { get; set; }

		/// <summary>
		/// Stored as a double floating-point amount.
		/// </summary>
		[Column("valor")]
		[JsonProperty("valor")]
		public double Valor { get; set; }

		[Column("excluido")]
		[JsonProperty("excluido")]
		public bool Excluido { get; set; }
	}
}
