/*
 * Loads persons (id and status) from the web service, either by id or through the personne_lien
 * links of a child: parents, other links and siblings. Each public loader builds only the
 * FROM/WHERE part and passes it to the private LoadAsync, which prefixes SelectClause, reads every
 * record into a list and hands that list to the callback through the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SyvoRio.Helpers;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// A person (table personne), as the link and contact-group lists load it.
    /// </summary>
    public class PersonneRow : Row
    {
        /// <summary>
        /// DISTINCT is needed because the joins can reach the same person through several links,
        /// and each person should appear once.
        /// </summary>
        public const string SelectClause = "SELECT DISTINCT t.id,t.statut";
        public static string TableName = "personne t";
        /// <summary>
        /// Link type codes that count as a parent. The parent loader keeps the types in this list
        /// and the other-links loader keeps the types not in it, so each link of the child falls in
        /// exactly one of the two lists.
        /// </summary>
        const string Parents = "1,-106,-107,-108,-118,-119,-120,-121";

        public string Id { get; private set; }
        public int Statut { get; private set; }

        static void LoadAsync(string sql, Action<List<PersonneRow>> callback)
        {
            WebCommand cmd = new WebCommand { CommandText = SelectClause + sql, IsSynchronizedWithDispatcher = false };
            cmd.ExecuteReader(result =>
            {
                List<PersonneRow> list = new List<PersonneRow>();
                using (WebReader dr = result.ReadResult())
                {
                    // Column 0 is the id and column 1 the status, in the order of SelectClause.
                    while (dr.Read())
                        list.Add(new PersonneRow { RowState = RowState.Inserted, Id = dr.GetString(0), Statut = dr.GetInt32(1, 0) });
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            });
        }

        public static void LoadByIdAsync(string id, Action<PersonneRow> callback)
        {
            // FirstOrDefault gives null to the callback when no person has that id.
            LoadAsync(" FROM " + TableName + " WHERE t.id = " + id.ToSql(), list => callback(list.FirstOrDefault()));
        }

        public static void LoadParentsOfEnfantsAsync(string enfantId, Action<List<PersonneRow>> callback)
        {
            LoadAsync(" FROM " + TableName + " JOIN personne_lien l ON l.personne_liee_id = t.id WHERE l.personne_id = " + enfantId.ToSql() + " AND l.`type` in (" + Parents + ")", callback);
        }

        public static void LoadAutresOfEnfantsAsync(string enfantId, Action<List<PersonneRow>> callback)
        {
            // coalesce turns a null link type into 0, which is not among the parent codes, so a
            // link with no type is listed here rather than dropped.
            LoadAsync(" FROM " + TableName + " JOIN personne_lien l ON l.personne_liee_id = t.id WHERE l.personne_id = " + enfantId.ToSql() + " AND coalesce(l.`type`,0) not in (" + Parents + ")", callback);
        }

        /// <summary>
        /// The other children (personne_type_id -1) on either side of a link of the child.
        /// </summary>
        public static void LoadFreresSoeursOfEnfantsAsync(string enfantId, Action<List<PersonneRow>> callback)
        {
            // The OR join also matches the child itself, which the t.id <> clause removes. For
            // example, with links (E,A) and (B,E) for child E, t can be A, B or E, and A and B
            // remain if their personne_type_id is -1.
            LoadAsync(" FROM " + TableName + " JOIN personne_lien l ON (l.personne_id = t.id OR l.personne_liee_id = t.id) WHERE (l.personne_id = " + enfantId.ToSql() + " OR l.personne_liee_id = " + enfantId.ToSql() + ") AND t.id <> " + enfantId.ToSql() + " AND t.personne_type_id = -1", callback);
        }
    }
}
