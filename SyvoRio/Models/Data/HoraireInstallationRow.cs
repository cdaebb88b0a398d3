/*
 * Adds display-only values taken from joined tables, the installation name and the tableau
 * description, plus two more loaders. LoadHoraireDispoAsync requests those two extra columns after
 * the standard 17 and passes LoadDispo as the row selector so each row picks them up. They are not
 * part of the record and are not sent by SaveAsync.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SyvoRio.Helpers;
using System.Windows;

namespace SyvoRio.Models.Data
{
	public partial class HoraireInstallationRow
	{
		public string InstallationNom { get; set; }
		public string TableauDescription { get; set; }
		public string DescriptionDispo
		{
			// For example "Pool - Board A - Morning".
			get { return InstallationNom + " - " + TableauDescription + " - " + Description; }
		}
		
		static void LoadDispo(WebReader w, HoraireInstallationRow r)
		{
			// Reads the two columns appended after the standard ones: index 17 is i.nom and 18 is
			// tt.description.
			r.InstallationNom = w.GetString(FieldCount, "");
			r.TableauDescription = w.GetString(18, "");
		}
		
		/// <summary>
		/// Lists the bc's schedules not yet linked to the given puce through
		/// horaire_installation_puce; TableName + "2" yields the alias t2 used in the subquery, and
		/// the left join keeps schedules that have no tableau.
		/// </summary>
		public static void LoadHoraireDispoAsync(string puceId, int bc_id, System.Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Selector = LoadDispo,
				Sql = ",i.nom,tt.description FROM " + TableName + " INNER JOIN installation i ON t.installation_id = i.id LEFT OUTER JOIN tableau tt ON tt.id = t.tableau_id WHERE i.bc_id = " + bc_id.ToSql() + " " +
					"AND t.id NOT IN ( SELECT t2.id FROM " + TableName + "2 INNER JOIN installation i2 ON t2.installation_id = i2.id INNER JOIN horaire_installation_puce hip ON hip.horaire_installation_id = t2.id WHERE i2.bc_id = " + bc_id.ToSql() + " AND hip.puce_id = " + puceId.ToSql() + " )"
			};
			LoadAsync(callback, loader);
		}
		
		public static void LoadTableauAsync(int tableauId, System.Action<List<HoraireInstallationRow>> callback)
		{
			var loader = new RowLoader<HoraireInstallationRow>
			{
				Sql = " FROM " + TableName + " WHERE t.tableau_id = " + tableauId.ToSql()
			};
			LoadAsync(callback, loader);
		}
		
	}
}
