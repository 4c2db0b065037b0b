/*
 * Sync result that carries the EmpresasValidas list of ColaboradorMulticonta entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Core.Colaboradores;

namespace Core.Sincronizacao
{
    public class ResultadoValidarEmailSenha : ResultadoSincronizacao
    {
        public List<ColaboradorMulticonta> EmpresasValidas { get; set; }
    }
}
