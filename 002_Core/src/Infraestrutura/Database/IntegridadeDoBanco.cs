/*
 * Maps the one-column result of SQLite's integrity check, where any status other than "ok" counts
 * as corrupt.
 */
using SQLite;

namespace Core.Infraestrutura.Database
{
    public class IntegridadeDoBanco
    {
        public const string ConsultaDeIntegridade = "PRAGMA integrity_check";

        [Column("integrity_check")]
        public string Status { get; set; }
        public bool EstaCorrompido => Status != "ok";
    }
}
