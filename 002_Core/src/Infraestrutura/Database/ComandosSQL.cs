/*
 * Raw SQL text shared by the database layer.
 */
namespace Core.Infraestrutura.Database
{
    public static class ComandosSQL
    {
        /// <summary>
        /// Reads SQLite's sqlite_master catalog and binds the table name, then the index name; a
        /// row back means the index exists, and an empty result means it does not.
        /// </summary>
        public const string SqlVerificarExistenciaIndice = @"SELECT 1
                                                               FROM sqlite_master
                                                              WHERE type = 'index'
                                                                AND tbl_name = ?
                                                                AND name = ?";
    }
}
