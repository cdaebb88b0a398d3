/*
 * Loads the member person ids of one contact group from the web service and hands them to the
 * callback through the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// A member of a contact group (table groupe_contact_user).
    /// </summary>
    public class GroupeContactUserRow : Row
    {
        public const string SelectClause = "SELECT t.personne_id";
        public static string TableName = "groupe_contact_user t";

        public string PersonneId { get; private set; }

        public static void LoadAsync(int groupeContactId, Action<List<GroupeContactUserRow>> callback)
        {
            WebCommand cmd = new WebCommand { CommandText = SelectClause + " FROM " + TableName + " WHERE t.groupe_contact_id = " + groupeContactId.ToSql(), IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
            {
                List<GroupeContactUserRow> list = new List<GroupeContactUserRow>();
                using (WebReader dr = result.ReadResult())
                {
                    // Each record gives one row, so a group with no members gives an empty list
                    // and never null; every row is marked Inserted, as PersonneRow does with the
                    // rows it loads.
                    while (dr.Read())
                        list.Add(new GroupeContactUserRow { RowState = RowState.Inserted, PersonneId = dr.GetString(0) });
                }
                // BeginInvoke queues the callback on the Silverlight dispatcher, so it runs later
                // on the UI thread and not inside the reader callback.
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }
    }
}
