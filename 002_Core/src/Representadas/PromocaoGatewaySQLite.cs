/*
 * Reads promotions and single discount rules from the local SQLite database. Active promotions are
 * delegated to a PoliticaGatewaySQLite bound to the reference date given to the constructor. A
 * rule lookup reads the rule row, then its policy row, and combines them into a
 * RegraDeDescontoStruct.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.Representadas
{
	public class PromocaoGatewaySQLite : IPromocaoGateway
	{
		private PoliticaGatewaySQLite _politicaGateway;

		public PromocaoGatewaySQLite(System.DateTime dataDeReferencia)
		{
			_politicaGateway = new PoliticaGatewaySQLite(dataDeReferencia);
		}

		public IEnumerable<IPolitica> ObterPromocoesAtivas(int representadaID)
		{
			return _politicaGateway.ConsultarPoliticas(false, true, true, representadaID);
		}

		public RegraDeDescontoStruct ObterRegraDeDescontoPorId(int regraId)
		{
			const string selectRegras = "SELECT * FROM politicas_comerciais_regra WHERE id = ?";
			// When no rule matches, the lookup returns null instead of throwing an exception.
			var regra = MobileBD.bd.database.Query<Regra>(selectRegras, regraId)?.FirstOrDefault();

			if (regra != null)
			{
				var politica = ObterPoliticaDeDescontoPorId(regra.PoliticaID);

				// The suggested discount comes from the first escalation step, so a rule whose
				// Escalonamento is empty makes First throw.
				return new RegraDeDescontoStruct
				{
					Politica = politica,
					AplicavelAPromocoes = regra.AplicavelAPromocoes,
					MovimentaSaldoFlex = regra.MovimentaSaldoFlex,
					ContaId = regra.EmpresaID,
					Editavel = regra.Editavel,
					PoliticaId = regra.PoliticaID,
					RegraId = regra.ID,
					DescontoSugerido = regra.Escalonamento.First().Desconto,
				};
			}
			return null;
		}

		private PoliticaDeDescontoStruct ObterPoliticaDeDescontoPorId(int politicaId)
		{
			const string selectPoliticas = "SELECT * FROM politicas_comerciais_politica WHERE id = ? ";
			// ElementAt(0) throws when the policy row is missing, unlike the rule lookup above.
			var politica = MobileBD.bd.database.Query<Politica>(selectPoliticas, politicaId).ElementAt(0);

			// Regras is left as an empty list, so the policy is returned without any of its rules,
			// including the one being built.
			return new PoliticaDeDescontoStruct
			{
				Ativo = politica.Ativo,
				ContaId = politica.EmpresaID,
				DataFinal = politica.DataFinal,
				DataInicial = politica.DataInicial,
				Excluido = politica.Excluido,
				Nome = politica.Nome,
				Ordem = politica.Ordem,
				PoliticaId = politica.ID,
				Regras = new List<RegraDeDescontoStruct>(),
				RepresentadaId = politica.RepresentadaID,
				UltimaAlteracao = politica.UltimaAlteracao
			};
		}
	}
}
