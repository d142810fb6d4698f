// Stand-in for the maker's document database access (ZALTEVAN.Comun.DataBase.EvolutionDbDoc, not
// available here): reads a document and its properties over ODBC from the tables tbDocument and
// tbDocumentProperty (stubs/db/schema.sql).
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace ZALTEVAN.Comun.DataBase.EvolutionDbDoc
{
    public class Document
    {
        private readonly string connectionString;

        public long IdDocument { get; private set; }
        public string Subject { get; private set; }
        public string MimeType { get; private set; }
        public DateTime CreatedOn { get; private set; }
        public DateTime? ModifiedOn { get; private set; }
        public long ContentLen { get; private set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        public byte[] Content { get; private set; }

        /// <summary>Reads the document's fields and properties, and its content when asked; an unknown id throws.</summary>
        public Document(long idDocument, bool loadContent, string connectionString)
        {
            this.connectionString = connectionString;
            using (var connection = new OdbcConnection(connectionString))
            {
                connection.Open();
                using (var reader = Command(connection, "SELECT idDocument, sSubject, sMimeType, tCreatedOn, tModifiedOn, OCTET_LENGTH(imContent) FROM tbDocument WHERE idDocument = ?", idDocument).ExecuteReader())
                {
                    if (!reader.Read())
                        throw new KeyNotFoundException("Document " + idDocument + " not found");
                    IdDocument = Convert.ToInt64(reader[0]);
                    Subject = reader[1] as string;
                    MimeType = reader[2] as string;
                    CreatedOn = Convert.ToDateTime(reader[3]);
                    ModifiedOn = reader.IsDBNull(4) ? (DateTime?)null : Convert.ToDateTime(reader[4]);
                    ContentLen = reader.IsDBNull(5) ? 0 : Convert.ToInt64(reader[5]);
                }
                using (var reader = Command(connection, "SELECT sName, sValue FROM tbDocumentProperty WHERE idDocument = ?", idDocument).ExecuteReader())
                {
                    while (reader.Read())
                        Properties[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
                }
            }
            if (loadContent)
                LoadContent();
        }

        public void LoadContent()
        {
            using (var connection = new OdbcConnection(connectionString))
            {
                connection.Open();
                object content = Command(connection, "SELECT imContent FROM tbDocument WHERE idDocument = ?", IdDocument).ExecuteScalar();
                Content = content as byte[] ?? new byte[0];
            }
        }

        private static OdbcCommand Command(OdbcConnection connection, string sql, long idDocument)
        {
            var command = new OdbcCommand(sql, connection);
            command.Parameters.AddWithValue("idDocument", idDocument);
            return command;
        }
    }
}
