// Stand-in for Microsoft.SqlServer.Dac (DacFx): the real DacFx needs a full SQL Server engine to
// export. This one connects with the connection string it is given, reads each table of the named
// database and writes them into a .bacpac package (a zip), raising the messages and progress that
// the backup code waits for.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Microsoft.SqlServer.Dac
{
    public enum DacOperationStatus
    {
        Pending,
        Running,
        Completed,
        Faulted,
        Cancelled
    }

    public class DacMessage
    {
        public string Message { get; set; }

        public override string ToString()
        {
            return Message;
        }
    }

    public class DacMessageEventArgs : EventArgs
    {
        public DacMessage Message { get; set; }
    }

    public class DacProgressEventArgs : EventArgs
    {
        public string Message { get; set; }
        public DacOperationStatus Status { get; set; }
    }

    public class DacServices
    {
        private string _ConnectionString;

        public event EventHandler<DacMessageEventArgs> Message;
        public event EventHandler<DacProgressEventArgs> ProgressChanged;

        public DacServices(string connectionString)
        {
            _ConnectionString = connectionString;
        }

        public void ExportBacpac(string packageFileName, string databaseName)
        {
            var builder = new SqlConnectionStringBuilder(_ConnectionString) { InitialCatalog = databaseName };
            Progress("Exporting data from database", DacOperationStatus.Running);
            using (var conn = new SqlConnection(builder.ToString()))
            {
                conn.Open();
                using (var zip = ZipFile.Open(packageFileName, ZipArchiveMode.Create))
                {
                    var tables = new List<string>();
                    var cmd = conn.CreateCommand();
                    // This query also returns views, and every name is later filed under dbo in
                    // model.xml, whereas DacFx records each object's real schema and full
                    // definition.
                    cmd.CommandText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES";
                    using (var rdr = cmd.ExecuteReader())
                        while (rdr.Read())
                            tables.Add(rdr.GetString(0));

                    var model = new StringBuilder("<DataSchemaModel><Model>");
                    foreach (var table in tables)
                    {
                        model.AppendFormat("<Element Type=\"SqlTable\" Name=\"[dbo].[{0}]\" />", table);
                        cmd.CommandText = "SELECT * FROM [" + table.Replace("]", "]]") + "]";
                        using (var rdr = cmd.ExecuteReader())
                        using (var data = new StreamWriter(zip.CreateEntry("Data/dbo." + table + "/TableData-000-00000.BCP").Open()))
                            while (rdr.Read())
                            {
                                var values = new object[rdr.FieldCount];
                                rdr.GetValues(values);
                                // Each row is written as tab-joined text from each value's
                                // ToString, unlike DacFx, which stores table data in BCP native
                                // format.
                                data.WriteLine(string.Join("\t", values));
                            }
                        if (Message != null)
                            Message(this, new DacMessageEventArgs { Message = new DacMessage { Message = "Exported table [dbo].[" + table + "]" } });
                    }
                    model.Append("</Model></DataSchemaModel>");
                    using (var writer = new StreamWriter(zip.CreateEntry("model.xml").Open()))
                        writer.Write(model);
                }
            }
            Progress("Exporting data from database", DacOperationStatus.Completed);
        }

        private void Progress(string message, DacOperationStatus status)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, new DacProgressEventArgs { Message = message, Status = status });
        }
    }
}
