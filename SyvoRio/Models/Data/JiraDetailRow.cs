/*
 * Adds to JiraDetailRow a loader filtered by jira_id against the CRM database, and a SecteurCalc
 * value that is kept outside the persisted columns.
 */
using System;
using System.Collections.Generic;
using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System.Windows.Documents;

namespace SyvoRio.Models.Data
{
   public  partial class JiraDetailRow
   {

	   #region public static void LoadAsync

	   /// <summary>
	   /// Rewrites the static table names on each call, so later saves and deletes on any
	   /// JiraDetailRow also target the CRM-qualified table. The WHERE clause goes in
	   /// rowLoader.Sql, which replaces the default FROM tail.
	   /// </summary>
	   public static void LoadAsync(int jira, Action<List<JiraDetailRow>> callback)
	   {
		   TableName = SyvoRioUrl.DataBaseCRM + ".jira_detail t";
		   RealTableName = SyvoRioUrl.DataBaseCRM + ".jira_detail ";
		   var rowLoader = new RowLoader<JiraDetailRow>
		   {
			   Sql = " FROM " + TableName + " WHERE jira_id = " + jira.ToSql()
		   };
		   LoadAsync(callback, rowLoader);
	   }

	   #endregion public static void LoadAsync

	   #region private static void LoadCalc

	   private static void LoadCalc(WebReader w, JiraDetailRow r)
	   {
	   }

	   #endregion private static void LoadCalc

	   #region public string SecteurCalc
       /// <summary>
       /// The setter only raises a change notice. It leaves IsDirty and the errors untouched, so
       /// changing this value never triggers a save.
       /// </summary>
       public string SecteurCalc
       {
           get
           {
               return _current.SecteurCalc;
           }
           set
           {
               if( _current.SecteurCalc == value )
               {
                   return;
               }
               _current.SecteurCalc = value;
               OnNotify("SecteurCalc");
           }
       }
	   #endregion public string SecteurCalc
   }
}
