/*
 * Checks asynchronously whether a value is referenced anywhere in the current schema. It first
 * lists from INFORMATION_SCHEMA.COLUMNS the columns whose name starts with the table name and
 * contains _ID, skipping tables whose name starts with v_ and any excluded tables. It then runs
 * one count query per column and reports through the callback whether any count reached one. Both
 * public overloads feed the same private routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    public class DatabaseUtil
    {
        public void IsValueUsed(string tableName, string value, Action<bool> callback, string excludedTables = "")
        {
            InternalIsValueUsed(tableName, value, callback, excludedTables);
        }

        public void IsValueUsed(string tableName, int value, Action<bool> callback, string excludedTables = "")
        {
            InternalIsValueUsed(tableName, value, callback, excludedTables);
        }

        private void InternalIsValueUsed(string tableName, object value, Action<bool> callback, string excludedTables = "")
        {
            // For tableName "client" the pattern becomes 'client%_ID%', where LIKE treats _ as any
            // single character; 'v\_%' escapes the underscore so only a literal v_ prefix is
            // excluded. excludedTables is inserted verbatim and must already be a quoted,
            // comma-separated list.
            string sql = "SELECT `table_name`, `column_name` FROM INFORMATION_SCHEMA.COLUMNS " +
                         "  WHERE table_schema = schema() " +
                         " and  `table_name` not like 'v\\_%' and column_name like " + (tableName + "%_ID%").ToSql() + " " +
                         (excludedTables.IsDefined() ? " and `table_name` not in (" + excludedTables + ")" : "");

            WebCommand wc = new WebCommand {CommandText = sql};

            wc.ExecuteReader(result =>
            {
                List<TableLink> liste = new List<TableLink>();

                using (WebReader reader = result.ReadResult())
                {
                    while (reader.Read())
                    {
                        TableLink linkRow = new TableLink {TableLinked = reader.GetString(0), Field = reader.GetString(1)};
                        liste.Add(linkRow);
                    }
                }


                bool used = false;

                // With no matching columns the callback runs directly, not through the dispatcher,
                // and receives false.
                if (liste.Count > 0)
                {
                    Action<WebResult<object>> scalarCallback = null;
                    WaitCountEvent waitCE;
                    // The counter is sized to the number of columns, and each loop path signals
                    // exactly once, whether it skips, rejects the value type, or gets a query
                    // result. The final callback is therefore posted to the dispatcher after every
                    // column is accounted for.
                    waitCE = new WaitCountEvent(liste.Count,
                        () => Deployment.Current.Dispatcher.BeginInvoke(() => { if (callback != null) callback(used); }),
                        true);

                    // parcours de toutes les tables liées
                    foreach (TableLink linkRow in liste)
                    {
                        // si on a trouvé une utilisation lorsqu'on est en train de dépiler le reste
                        if (used) { waitCE.Signal(); continue; }

                        string sqlCount = "select count(*) from " + linkRow.TableLinked + " where ";
                        // Only an int or a string builds the WHERE clause. A null string fails
                        // both tests and is signalled as done without sending a query.
                        if (value is int && (value as int?).HasValue)
                            sqlCount += linkRow.Field + " = " + (value as int?).ToSql();
                        else if (value is string)
                            sqlCount += linkRow.Field + " = " + (value as string).ToSql();
                        else
                        {
                            waitCE.Signal();
                            continue;
                        }

                        WebCommand webCommand = new WebCommand {CommandText = sqlCount};
                        // A single callback is built on first use and shared by every query. Any
                        // count of one or more sets used, which later loop passes check so they
                        // can skip their own queries.
                        webCommand.ExecuteScalar(scalarCallback ?? (scalarCallback = r => { int numResult = Convert.ToInt32(r.ReadResult()); if (numResult >= 1) used = true; waitCE.Signal(); }));
                    }
                } else if (callback != null) callback(used);
            });
        }
    }
}
