/*
 * Reads a student's ExtendedMunicipalityAccess row by SLI_ID. The shared Read helper opens the
 * connection if it is not already open and hands back a reader that each caller disposes. The
 * connection stays open afterwards.
 */
using System;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using ELDANOR.Data.Models.Absence.ExtendedMunicipalityAccess;

namespace ELDANOR.Data.Controllers.Absence.Generators
{
    /// <summary>A student's row of ExtendedMunicipalityAccess (empty when he has none).</summary>
    public static class ExtendedMunicipalityAccessGenerator
    {
        public static ExtendedMunicipalityAccessData GetExtendedMunicipalityAccess(DbConnection conn, int sliId)
        {
            var data = new ExtendedMunicipalityAccessData();
            using (var reader = Read(conn, "Select SearchableCV, IndependentUseOfJobLog From ExtendedMunicipalityAccess Where SLI_ID = @SLI_ID", sliId))
            {
                if (reader.Read())
                {
                    // A NULL column gives null. With no row at all, both dates keep whatever a new
                    // ExtendedMunicipalityAccessData holds.
                    data.SearchableCV = reader["SearchableCV"] == DBNull.Value ? null : Convert.ToDateTime(reader["SearchableCV"]);
                    data.IndependentUseOfJobLog = reader["IndependentUseOfJobLog"] == DBNull.Value ? null : Convert.ToDateTime(reader["IndependentUseOfJobLog"]);
                }
            }
            return data;
        }

        public static string GetDanishEducationModuleTestStatus(DbConnection conn, int sliId)
        {
            using (var reader = Read(conn, "Select DanishEducationModuleTestStatus From ExtendedMunicipalityAccess Where SLI_ID = @SLI_ID", sliId))
            {
                // Returns null both when the student has no row and when the column is NULL;
                // otherwise the value as text. Only the first row is read.
                return reader.Read() && reader[0] != DBNull.Value ? reader[0].ToString() : null;
            }
        }

        private static DbDataReader Read(DbConnection conn, string sql, int sliId)
        {
            // Opening here lets callers pass a closed connection.
            if (conn.State != System.Data.ConnectionState.Open) conn.Open();
            var command = conn.CreateCommand();
            command.CommandText = sql;
            command.Parameters.Add(new SqlParameter("@SLI_ID", sliId));
            return command.ExecuteReader();
        }
    }
}
