/*
 * Answers whether the company given at construction has an active grant for a beta feature. It
 * reads the local SQLite table and memoizes the answer through Cached.Get, so repeated checks for
 * the same feature and company reuse the first result.
 */
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Administrativo.RecursosBeta
{
    public class AcessoRecursoBetaGateway : IAcessoRecursoBetaGateway
    {
        private readonly int _empresaId;

        public AcessoRecursoBetaGateway(int empresaId)
        {
            _empresaId = empresaId;
        }

        /// <summary>
        /// The result is cached by method name, feature name and company ID.
        /// </summary>
        public bool TemAcessoARecurso(string recurso)
        {
            return Cached.Get(
                nameof(AcessoRecursoBetaGateway) + "." + nameof(TemAcessoARecurso),
                new List<object> { recurso, _empresaId },
                () =>
                {
                    TableQuery<AcessoRecursoBeta> acessos = null;
                    try
                    {
                        // Matches on company, feature name and an empty block date; a single
                        // matching row is enough to grant access.
                        acessos = MobileBD.bd
                            .database
                            .Table<AcessoRecursoBeta>()
                            .Where(acesso => acesso.EmpresaID == _empresaId
                                            && acesso.Recurso == recurso
                                            && acesso.DataBloqueio == null);

                        return acessos.Any();
                    }
                    catch (Exception ex)
                    {
                        // A query failure is logged with the company and the feature, and access
                        // is then denied.
                        DevLogGateway.LogarErro(ex, new Dictionary<string, string>()
                            {
                                {"EmpresaID", _empresaId.ToString() },
                                {"RecursoBeta", recurso },
                                {"Acessos é nulo", (acessos is null).ToString() },
                            }
                        );
                        return false;
                    }
                }
            );
        }
    }
}
