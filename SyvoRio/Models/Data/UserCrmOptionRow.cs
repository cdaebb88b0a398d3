namespace SyvoRio.Models.Data {
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.ComponentModel.DataAnnotations;
   using Telerik.Windows.Controls;
   using System.Windows;
   using SyvoRio.Helpers;

   public class UserCrmOptionRow : Row, IEditableObject {
      #region fields
      public const int FieldCount = 3;
      public const string SelectClause = "SELECT t.installation_id,t.personne_id,t.type_impression";
      public static string TableName = "user_crm_option t";
      public static string RealTableName = "user_crm_option";
      
      /// <summary>
      /// Holds every column value, and the two display-only values, in one struct; since a struct
      /// is a value type, assigning it copies all fields, which is what lets BeginEdit take a
      /// snapshot in a single assignment.
      /// </summary>
      private UserCrmOptionRecord _current;
      private object _backup;
      private bool _backupIsDirty;
      /// <summary>
      /// The key the row had when it was loaded or last saved; UPDATE uses it in its WHERE clause,
      /// so a row whose PersonneId was edited still updates the stored row with the old key.
      /// </summary>
      private string _originalPersonneId;
      
      
      #endregion
      #region Constructor
      /// <summary>
      /// Runs with an empty record, so a new row starts with a mandatory-field error on PersonneId
      /// until one is set.
      /// </summary>
      public UserCrmOptionRow() {
         Validate();
      }
      #endregion
      #region IEditableObject
      /// <summary>
      /// The early return keeps the first snapshot when BeginEdit is called again before EndEdit or
      /// CancelEdit, so a later cancel goes back to the state before the first call.
      /// </summary>
      public void BeginEdit() {
         if (_backup != null) return;
         _backup = _current;
         _backupIsDirty = IsDirty;
         OnBeginEdit();
      }
      
      /// <summary>
      /// Restores the boxed copy taken by BeginEdit along with the dirty flag of that moment, then
      /// validates again because the errors may belong to the discarded values.
      /// </summary>
      public void CancelEdit() {
         if(_backup == null) return;
         _current = (UserCrmOptionRecord)_backup;
         _backup = null;
         IsDirty = _backupIsDirty;
         Validate();
         OnNotify("");
      }
      
      /// <summary>
      /// Ignored while another command on this row is pending. On failure IsProcessing is reset and
      /// the exception is rethrown before RowState changes, so the callback runs only after a
      /// successful delete.
      /// </summary>
      public void DeleteAsync(Action callback) {
         if(IsProcessing) return;
         IsProcessing = true;
         var cm = new WebCommand {
            CommandText = "DELETE FROM " + RealTableName + " WHERE `personne_id` = " + _current.PersonneId.ToSql()
         };
         cm.ExecuteNonQuery(result => {
            try { result.ReadResult(); } catch { IsProcessing = false; throw; }
            this.RowState = RowState.Deleted;
            IsProcessing = false;
            IsDirty = false;
            if(callback != null) callback();
         });
      } 
      
      /// <summary>
      /// Keeps the edits and drops the snapshot; IsDirty stays as the edits left it.
      /// </summary>
      public void EndEdit() {
         _backup = null;
      }
      
      protected override void OnBeginEdit() {
      }
      
      private void OnRowChanged() {
         if(RowChanged != null) RowChanged(this);
      }
      #endregion
      #region Load
      /// <summary>
      /// With no loader the query is "SELECT t.installation_id,t.personne_id,t.type_impression FROM
      /// user_crm_option t". A loader's Sql replaces the whole " FROM ..." part, so it must carry
      /// its own FROM, and Distinct turns the leading SELECT into SELECT DISTINCT.
      /// </summary>
      public static void LoadAsync(Action<List<UserCrmOptionRow>> callback, RowLoader<UserCrmOptionRow> rowLoader = null) {
         var sql = rowLoader != null && rowLoader.Select != "" ?  rowLoader.Select : SelectClause;
         sql = sql.Replace("SELECT", rowLoader != null && rowLoader.Distinct ? "SELECT DISTINCT" : "SELECT");
         sql += rowLoader == null || String.IsNullOrEmpty(rowLoader.Sql) ? " FROM " + TableName :  rowLoader.Sql;
         var cm = new WebCommand {
            CommandText = sql,
            IsSynchronizedWithDispatcher = false
         };
         // The reader runs off the UI thread because the command is not dispatcher-synchronized;
         // the finished list is handed back on the dispatcher at the end.
         cm.ExecuteReader(result => { 
            using(var rd = result.ReadResult()) {
               var list = new List<UserCrmOptionRow>();
               var selector = rowLoader == null ? null : rowLoader.Selector;
               while(rd.Read()) {
                  // Loaded rows are marked Inserted, so SaveAsync issues an UPDATE for them, not
                  // an INSERT.
                  var r = new UserCrmOptionRow() {
                     RowState = RowState.Inserted,
                  };
		   r._current = new UserCrmOptionRecord {
                      InstallationId = rd.IsDbNull(0) ? null : (int?)rd.GetInt32(0),
                           PersonneId = rd.GetString(1),
                           TypeImpression = rd.IsDbNull(2) ? null : (int?)rd.GetInt32(2),
                  };
                  // Captured before the selector runs, so the key for later updates is the value
                  // read from the database.
                  r._originalPersonneId = r._current.PersonneId;
                  // The selector may set properties (LoadCalc can set InstallationId), which marks
                  // the row dirty; the next steps validate and clear IsDirty so a freshly loaded
                  // row counts as unchanged.
                  if(selector != null) selector(rd, r);
                  r.Validate();
                  r.IsDirty = false;
                  list.Add(r);
               }
               Deployment.Current.Dispatcher.BeginInvoke(() => callback(list));
            } 
         });
      }
      #endregion
      #region Save
      /// <summary>
      /// A clean or deleted row skips the database and calls back at once. A Detached row is
      /// inserted; any other state is updated by its original key. While a command is pending the
      /// call returns without calling back.
      /// </summary>
      public void SaveAsync(Action callback) {
         if(IsProcessing) return;
         if(!IsDirty) {
            if(callback != null) callback();
         }
         else if(this.RowState == RowState.Deleted) {
            if(callback != null) callback();
         }
         else {
            IsProcessing = true;
            var cm = new WebCommand();
            if(this.RowState == RowState.Detached) {
               cm.CommandText = "INSERT INTO " + RealTableName + " (`installation_id`,`personne_id`,`type_impression`) VALUES ("
                  + _current.InstallationId.ToSql()
+ ","
                     + _current.PersonneId.ToSql()
+ ","
                     + _current.TypeImpression.ToSql()
                     + ")"                
                   ;
            }
            else {
               cm.CommandText = "UPDATE " + RealTableName 
                  + " SET `installation_id`=" + _current.InstallationId.ToSql() 
                  + ",`personne_id`=" + _current.PersonneId.ToSql() 
                  + ",`type_impression`=" + _current.TypeImpression.ToSql() 
                  + " WHERE `personne_id` = " + _originalPersonneId.ToSql()
                  ;            
            }
            cm.ExecuteNonQuery(result => {
                  try { result.ReadResult(); } catch { IsProcessing = false; throw; }
                  // After a successful write the row counts as stored, so a later save becomes an
                  // UPDATE keyed by the PersonneId just written.
                  this.RowState = RowState.Inserted;
                  _originalPersonneId = _current.PersonneId;
                  IsProcessing = false;
                  IsDirty = false;
                  if(callback != null) callback();
               });
         }
      }
      #endregion
      #region Validate
      /// <summary>
      /// PersonneId is required, must not be only whitespace and may hold at most 255 characters;
      /// the other columns have no rules here.
      /// </summary>
      public override void Validate() {
         base.Validate();
         if(String.IsNullOrWhiteSpace(this.PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
         if(this.PersonneId != null && this.PersonneId.Length > 255) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
      }
      #endregion
      #region public properties
      [Display(AutoGenerateField = false)]
      public int? InstallationId {
         get { return _current.InstallationId; }
         set {
            var old = _current.InstallationId;
            if(old == value) return;
            _current.InstallationId = value;
            IsDirty = true;
            ClearErrors("InstallationId");
            OnNotify("InstallationId");
         }
      }

      [Display(AutoGenerateField = false)]
      public string PersonneId {
         get { return _current.PersonneId; }
         set {
            // Together with the next check this treats null and the empty string as the same
            // value, so setting "" on a null PersonneId neither marks the row dirty nor notifies.
            if((_current.PersonneId == null ? string.Empty : _current.PersonneId) == (value == null ? string.Empty : value) ) return;
            if((_current.PersonneId == string.Empty ? null : _current.PersonneId) == (value == string.Empty ? null : value) ) return;
            var old = _current.PersonneId;
            _current.PersonneId = value;
            IsDirty = true;
            ClearErrors("PersonneId");
            // Repeats the Validate rules for this one field so its errors update as soon as it
            // changes.
            if(String.IsNullOrWhiteSpace(this.PersonneId)) AddError("PersonneId", ErrorResources.MandatoryField);
            if(this.PersonneId != null && this.PersonneId.Length > 255) AddError("PersonneId", string.Format(ErrorResources.ContentToLong, 255));
            OnNotify("PersonneId");
         }
      }

      [Display(AutoGenerateField = false)]
      public int? TypeImpression {
         get { return _current.TypeImpression; }
         set {
            var old = _current.TypeImpression;
            if(old == value) return;
            _current.TypeImpression = value;
            IsDirty = true;
            ClearErrors("TypeImpression");
            OnNotify("TypeImpression");
         }
      }
      #endregion
      /// <summary>
      /// The Sql starts with a comma, so it appends the name and usager columns as ordinals 3 and 4
      /// after the three base columns, then joins personne_crm and keeps rows whose person has the
      /// given bc_id.
      /// </summary>
      public static void LoadOptionsAsync(int bc, Action<List<UserCrmOptionRow>> callback) {
         var rowLoader = new RowLoader<UserCrmOptionRow> {Sql = ", concat(p.prenom,' ',p.nom), p.usager FROM " + TableName  + " inner join personne_crm p on p.id = t.personne_id  where p.bc_id = " + bc.ToSql(),
            Selector = LoadCalc};
         LoadAsync(callback, rowLoader);
      }
              /// <summary>
              /// Same query as the bc overload, filtered to a single personne_id.
              /// </summary>
              public static void LoadOptionsAsync(string id, Action<List<UserCrmOptionRow>> callback) {
         var rowLoader = new RowLoader<UserCrmOptionRow> {Sql = ", concat(p.prenom,' ',p.nom), p.usager FROM " + TableName + " inner join personne_crm p on p.id = t.personne_id WHERE t.personne_id = " + id.ToSql(),
            Selector = LoadCalc};
         LoadAsync(callback, rowLoader);
      }
      /// <summary>
      /// Reads the two joined columns into the display properties. For an admin session
      /// InstallationId becomes -1; LoadAsync then clears IsDirty, but the -1 stays in the record
      /// and goes into a later INSERT or UPDATE.
      /// </summary>
      private static void LoadCalc(WebReader w, UserCrmOptionRow r) {
        r.PrenomNom = w.GetString(3, ""); r.Email = w.GetString(4, "");
                  if(Session.SessionManager.IsAdmin) r.InstallationId = -1;
      }
      #region calc properties
      /// <summary>
      /// Display-only values: their setters neither mark the row dirty nor clear errors, and no
      /// INSERT or UPDATE writes them.
      /// </summary>
      public string PrenomNom {
         get { return _current.PrenomNom; }
         set {
            if(_current.PrenomNom == value) return;
            _current.PrenomNom = value;
            OnNotify("PrenomNom");
         }
      }
      public string Email {
         get { return _current.Email; }
         set {
            if(_current.Email == value) return;
            _current.Email = value;
            OnNotify("Email");
         }
      }
      #endregion
      #region record
      struct UserCrmOptionRecord {
         public int? InstallationId;
         public string PersonneId;
         public int? TypeImpression;
         public string PrenomNom, Email;
      }
      #endregion
   }
}
