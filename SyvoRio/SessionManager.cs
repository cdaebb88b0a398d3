/*
 * Holds the signed-in user's session state, per-client feature flags and locally persisted
 * preferences, and raises property change notifications for the UI. DoLogin, which uses
 * credentials, and AutoLogin, which uses the access token and private key loaded by
 * RestoreSession, both end in Load. Load runs on the UI dispatcher, fills the identity fields and
 * saves them to isolated storage, then invokes the per-call callback. When a client id is known,
 * Load then starts asynchronous loads of the client row, the domain values and the feature flags.
 * Login, logout and the IsLoggedId setter redirect the Navigation frame to the MustLogin page
 * whenever the session is not logged in. The Suivi data is loaded only when LoadSuiviInfo is
 * called.
 */
#pragma warning disable 414

using SyvoRio.Helpers;
using SyvoRio.Models.Data;
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using SyvoRio.Windows;
using Telerik.Windows.Controls;
using System.Linq;

namespace SyvoRio
{
    public class SessionManager : INotifyPropertyChanged
    {
        public BcSwitch BcSwitch;

        public bool HideErrorMessage { get; set; }
        private bool editInProgress = false;
        public bool EditInProgress
        {
            get { return editInProgress; }
            set { editInProgress = value; }
        }

        /// <summary>
        /// Upper-cases the UserName of the global Session.SessionManager and compares it with two
        /// fixed support account names. The match is effectively case-insensitive because only the
        /// stored name is upper-cased and the constants are already upper case.
        /// </summary>
        public bool IsSupportLevel2()
        {
            return Session.SessionManager.UserName.ToUpper() == "SUPPORT.UN@SUPPORT.EXAMPLE" || Session.SessionManager.UserName.ToUpper() == "SUPPORT.DEUX@SUPPORT.EXAMPLE";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        bool _goodVersion = true;

        /// <summary>
        /// Copies the delegate to a local first, so a subscriber that detaches between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Doubles each backslash and each single quote so the value can be placed inside a quoted
        /// SQL literal, for example O'Brien becomes O''Brien and a\b becomes a\\b. A null value
        /// yields an empty string rather than throwing.
        /// </summary>
        static string EscapeSql(string value)
        {
            if (value == null) return "";
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Asks the server for the next invoice number from a per-client table named
        /// SEQUENCE_FACTURE_ followed by the client id. The UPDATE stores id+1 through
        /// LAST_INSERT_ID(expr), so the SELECT in the same command returns exactly that value. For
        /// example, with BC 12 and a stored id of 41, the row becomes 42 and the callback receives
        /// 42. The callback runs later, from the completion of ExecuteScalar.
        /// </summary>
        public void GetNextSeqFacture(Action<int> callback)
        {
            string seqName = "SEQUENCE_FACTURE";
            seqName += "_" + this.BC.ToString();

            WebCommand cmd = new WebCommand();
            cmd.CommandText = "UPDATE " + seqName + " SET id=LAST_INSERT_ID(id+1);SELECT LAST_INSERT_ID();";
            cmd.ExecuteScalar(r =>
            {
                int result = Convert.ToInt32(r.ReadResult());
                if (callback != null) callback(result);
            });
        }
        /// <summary>
        /// Works like GetNextSeqFacture, except that for BC 48 the unsuffixed SEQUENCE_EMPLOYE
        /// table is used. Every other client uses SEQUENCE_EMPLOYE_ followed by its id.
        /// </summary>
        public void GetNextSeqEmploye(Action<int> callback)
        {
            string seqName = "SEQUENCE_EMPLOYE";
            if (this.BC != 48)
                seqName += "_" + this.BC.ToString();

            WebCommand cmd = new WebCommand();
            cmd.CommandText = "UPDATE " + seqName + " SET id=LAST_INSERT_ID(id+1);SELECT LAST_INSERT_ID();";
            cmd.ExecuteScalar(r =>
            {
                int result = Convert.ToInt32(r.ReadResult());
                if (callback != null) callback(result);
            });
        }

        Frame fNavigation;
        bool fIsLoggedId;
        /// <summary>
        /// Frame used for page redirects by this class.
        /// </summary>
        public Frame Navigation
        {
            get
            {
                return fNavigation;
            }
            set
            {
                fNavigation = value;
                // Assigning a frame while no user is logged in navigates straight to the MustLogin
                // page, so the first page shown is the login prompt.
                if (!fIsLoggedId && Navigation != null)
                    Session.SessionManager.Navigation.Navigate(new Uri("\\MustLogin", UriKind.Relative));
            }
        }

        bool fStayConnected = false;
        bool fLoginCancel = false;
        string sessionId = "";
        string fUsername = "";
        /// <summary>
        /// Starts as AdminBC; nothing in the login path changes it, so only callers of the
        /// TypePersonne setter alter it.
        /// </summary>
        int fTypePersonne = (int)PersonneType.AdminBC;

        /// <summary>
        /// Filled by LoadSuiviFormation with the first two formation rows, sorted by title, that
        /// are marked Assistante or Remplacante.
        /// </summary>
        SuiviOldRow fNomFormation1 = null;
        SuiviOldRow fNomFormation2 = null;
        bool isOnlyRsg = false;


        public SessionManager()
        {
            InitInfo();
        }

        public bool GoodVersion
        {
            get { return _goodVersion; }
            set { _goodVersion = value; }
        }

        /// <summary>
        /// Setting false while a frame is attached redirects to MustLogin. Every assignment, true
        /// or false, raises PropertyChanged for IsLoggedId so bound UI refreshes.
        /// </summary>
        public bool IsLoggedId
        {
            get
            {
                return fIsLoggedId;
            }
            set
            {
                fIsLoggedId = value;
                if (!value && Navigation != null)
                    Session.SessionManager.Navigation.Navigate(new Uri("\\MustLogin", UriKind.Relative));
                fIsLoggedId = value;
                OnPropertyChanged("IsLoggedId");
            }
        }

        /// <summary>
        /// Created lazily as a new GUID on first read after being cleared. InitLoginConfig and
        /// ClearSession reset it to empty, so each login or logout gets a fresh id on the next
        /// read.
        /// </summary>
        public string SessionId
        {
            get
            {
                if (sessionId == "") sessionId = Guid.NewGuid().ToString();
                return sessionId;
            }
        }

        public string UserName
        {
            get { return fUsername; }
            set { fUsername = value; }
        }

        public bool RememberMe
        {
            get { return fRememberMe; }
        }

        public bool StayConnected
        {
            get { return fStayConnected; }
        }

        public SuiviOldRow NomFormation1
        {
            set { fNomFormation1 = value; }
            get { return fNomFormation1; }
        }
        public SuiviOldRow NomFormation2
        {
            set { fNomFormation2 = value; }
            get { return fNomFormation2; }
        }

        List<DomaineValeurOldRow> dvs;
        public List<DomaineValeurOldRow> Dvs
        {
            get { return dvs; }
        }

        BcRow fBcRow;
        public BcRow BcRow
        {
            get { return fBcRow; }
        }

        string fVilleDesc = "";
        public string VilleDesc
        {
            get { return fVilleDesc; }
        }

        public string NomPrenom { get; set; }
        public string Nom { get; set; }
        public string Prenom { get; set; }

        string fName;
        public string Name
        {
            get
            {
                return fName;
            }
            set
            {
                fName = value;
            }
        }

        string fId;
        public string Id
        {
            get
            {
                return fId;
            }
            set
            {
                fId = value;
            }
        }

        int fAdmin;
        /// <summary>
        /// Stored as the integer 1 or 0 in fAdmin; Load sets it from the admin flag returned by the
        /// server.
        /// </summary>
        public bool IsAdmin
        {
            get { return fAdmin == 1; }
            set { fAdmin = (value ? 1 : 0); }
        }

        string fMF = "-1";
        public string MF
        {
            get
            {
                return fMF;
            }
            set
            {
                fMF = value;
            }
        }
        int fBC = 0;
        /// <summary>
        /// When SyvoRioUrl.IsCRM is set, the getter always returns 99999 and ignores the stored
        /// value. Every query and table name built from BC then uses 99999, while the setter still
        /// updates fBC.
        /// </summary>
        public int BC
        {
            get
            {
                if (!SyvoRioUrl.IsCRM)
                    return fBC;
                else return 99999;
            }
            set { fBC = value; }
        }

        /// <summary>
        /// These flags have private setters and are changed only in this class: Load resets them to
        /// false and SetGlobalOptions sets each one when its query returns. Until then they read
        /// false.
        /// </summary>
        public bool IsSynchroEnfantin { get; private set; }
        public bool IsSynchroGestionnaire { get; private set; }

        public bool IsSynchroLogiCentre { get; private set; }
        public bool IsSynchroAvantGarde { get; private set; }
        public bool IsSynchroAcomba { get; private set; }

        /// <summary>
        /// Invoked once the Acomba query in SetGlobalOptions has completed, so a listener can read
        /// IsSynchroAcomba and IsExportEmployeAcomba with their final values.
        /// </summary>
        public Action AcombaDefined { get; set; }

        public bool IsExportEnfantEnfantin { get; private set; }
        public bool IsExportEnfantGestionnaire { get; private set; }

        public bool IsManualImportActivated { get; private set; }
        public bool IsAllManualImportActivated { get; private set; }

        public bool IsExportEmployeEnfantin { get; private set; }
        public bool IsExportEmployeGestionnaire { get; private set; }
        public bool IsExportEmployeAcomba { get; private set; }

        /// <summary>
        /// Application-wide isolated storage dictionary holding the saved session values, grid page
        /// sizes and persistent parameters.
        /// </summary>
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public bool IsOnlyRsg
        {
            get { return isOnlyRsg; }
            set { isOnlyRsg = value; }
        }
        public int TypePersonne
        {
            get { return fTypePersonne; }
            set { fTypePersonne = value; }
        }


        /// <summary>
        /// In-memory credentials: fAccessToken and fPrivateKey come from a successful DoLogin or
        /// from RestoreSession, and fToken is written to storage as Token.
        /// </summary>
        string fToken = "";
        string fAccessToken = "";
        string fPrivateKey = "";

        public bool HasDoor { get; set; }
        public bool HasTableauPresence { get; set; }
        public bool IsMessagerActive { get; set; }

        /// <summary>
        /// Becomes true when the client has at least one matching milieu_familial row whose
        /// agente_ped_id or agente_conf_id is this user's Id; set asynchronously by
        /// SetGlobalOptions.
        /// </summary>
        public bool Agente
        {
            get
            {
                return _Agente;
            }
        }
        bool _Agente = false;

        public bool IsLoggingIn
        {
            get
            {
                return fIsLoggingIn;
            }
        }
        bool passwordTooShort = false;


        /// <summary>
        /// Only sets a flag; Load copies it into LoginOperation.IsCanceled. The request already in
        /// progress is not stopped.
        /// </summary>
        public void CancelLogin()
        {
            fLoginCancel = true;
        }

        /// <summary>
        /// Sends an UPDATE of mot_de_passe for the given usager, with both values passed through
        /// EscapeSql, and executes it under the current session Id.
        /// </summary>
        public void ChangePassword(string user, string pass)
        {
            var updater = new MySQLDataUpdater(Session.SessionManager.Id, "update personne set mot_de_passe = '" + EscapeSql(pass) + "' where usager = '" + EscapeSql(user) + "'");
            updater.Execute();
        }

        /// <summary>
        /// Each single Suivi row is set only when its dataset returns exactly one row;
        /// SuiviFormation and SuiviAutres expose the whole loaded sequence.
        /// </summary>
        public SuiviOldRow SuiviAssRespCivile
        {
            get { return fSuiviAssRespCivile; }
        }
        public SuiviOldRow SuiviReconnaissance
        {
            get { return fSuiviReconnaissance; }
        }
        public SuiviOldRow SuiviEmpechement
        {
            get { return fSuiviEmpechement; }
        }
        public SuiviOldRow SuiviContravention
        {
            get { return fSuiviContravention; }
        }
        public IEnumerable<SuiviOldRow> SuiviFormation
        {
            get { return fSuiviFormation; }
        }
        public IEnumerable<SuiviOldRow> SuiviAutres
        {
            get { return fSuiviAutres; }
        }


        SuiviOldRow fSuiviAssRespCivile;
        SuiviOldRow fSuiviReconnaissance;
        SuiviOldRow fSuiviEmpechement;
        SuiviOldRow fSuiviContravention;

        IEnumerable<SuiviOldRow> fSuiviFormation;
        IEnumerable<SuiviOldRow> fSuiviAutres;
        /// <summary>
        /// The datasets are kept in fields because their load callbacks read Items from them after
        /// the asynchronous load finishes.
        /// </summary>
        SuiviDataset fAss;
        SuiviDataset fFormation;
        SuiviDataset fAutres;
        SuiviDataset fEmpechement; // Empechement d'exploitation
        SuiviDataset fContravention; // Contravention
        SuiviDataset fReconnaissance;


        /// <summary>
        /// Invoked at the end of Logout, after the per-call callback.
        /// </summary>
        public CompletedEvents LogoutCompleted
        {
            get { return fLogoutCompleted; }
            set { fLogoutCompleted = value; }
        }

        /// <summary>
        /// Invoked when login handling ends: after the client row loads when a client id is known,
        /// otherwise directly from Load.
        /// </summary>
        public LoginOperation_Completed Completed
        {
            get { return fCompleted; }
            set { fCompleted = value; }
        }

        /// <summary>
        /// Resets the login state before each attempt and creates a new LoginOperation, which every
        /// later path completes and passes to the callback.
        /// </summary>
        private void InitLoginConfig(LoginOperation_Completed completed, bool rememberMe, bool stay_connected)
        {
            fLoginOperation = new LoginOperation();
            fCompletedCallBack = completed;
            fLoginCancel = false;
            fLoginOperation.IsComplete = false;

            // Setting IsLoggedId to false here also redirects to MustLogin if a frame is attached,
            // so a new attempt always starts from the login page.
            IsLoggedId = false;
            fIsLoggingIn = true;
            fAdmin = 0;
            fName = "";
            fId = "-1";
            sessionId = "";
            fRememberMe = rememberMe;
            fStayConnected = stay_connected;
            OnPropertyChanged("Name");
        }

        /// <summary>
        /// Reuses the AccessToken and PrivateKey fields, which RestoreSession must fill first, to
        /// fetch the person's info without asking for a password. The returned LoginOperation is
        /// not yet complete; its final state arrives through the callback.
        /// </summary>
        public LoginOperation AutoLogin(LoginOperation_Completed completed, bool rememberMe, bool stay_connected)
        {

            InitLoginConfig(completed, rememberMe, stay_connected);

            WebSyvorio w = new WebSyvorio();
            // Initialises the web session from the stored token pair before asking for the
            // person's info.
            w.InitSession(AccessToken, PrivateKey);
            w.GetPersonInfo((personInfo) =>
            {
                if (personInfo != null)
                {
                    SessionToken.AccessToken = AccessToken;
                    SessionToken.PrivateKey = PrivateKey;
                    // The person info arrives in a callback, so Load is queued on the UI
                    // dispatcher because it touches bound properties and may navigate.
                    Deployment.Current.Dispatcher.BeginInvoke(() => { Load(true, personInfo.prenom, personInfo.nom, personInfo.clientId, personInfo.id, personInfo.admin); });
                }
                else
                {
                    // No person info, for example because the stored tokens were rejected: the
                    // attempt is marked finished, unsuccessful and cancelled, and the callback is
                    // invoked without an alert.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        fIsLoggingIn = false;
                        fLoginOperation.IsComplete = true;
                        IsLoggedId = false;
                        fLoginOperation.LoginSuccess = false;
                        fLoginOperation.IsCanceled = true;
                        if (fCompletedCallBack != null)
                            fCompletedCallBack(fLoginOperation);
                    });
                }
            });
            // Returned at once, before the web request finishes, so IsComplete is still false
            // here.
            return fLoginOperation;
        }

        /// <summary>
        /// Performs a credential login through WebSyvorio, whose outcome arrives through one of the
        /// handlers assigned below. A successful login calls LoginCompleted, which leads to Load. A
        /// refused login or a missing or declined module marks the operation failed and cancelled
        /// and invokes the callback. SetToken starts the sequence after all handlers are in place.
        /// </summary>
        public LoginOperation DoLogin(string username, string password, LoginOperation_Completed completed, bool rememberMe, bool stay_connected)
        {
            fUsername = username;
            // Clears tokens from any earlier session so a failed attempt cannot leave stale
            // credentials for SaveSession to persist.
            fToken = "";
            fAccessToken = "";

            InitLoginConfig(completed, rememberMe, stay_connected);

            try
            {
                WebSyvorio w = new WebSyvorio(username, password);

                // Called with the modules available to the account: with none the login fails with
                // an alert, with one it is chosen automatically, and with several the user picks
                // one in a dialog.
                w.SelectModules = (modules) =>
                {
                    if (modules.Count > 0)
                    {
                        if (modules.Count == 1)
                        {
                            w.SelectModule(modules.First());
                        }
                        else
                        {
                            // Closing the dialog without a true DialogResult ends the login as
                            // cancelled, the same way as AccessDenied.
                            var window = new ModulesWindow(modules);
                            window.Closed += (sender, e) =>
                            {
                                if (e.DialogResult ?? false)
                                {
                                    w.SelectModule(window.Context.SelectedModule);
                                }
                                else
                                {
                                    fIsLoggingIn = false;
                                    fLoginOperation.IsComplete = true;
                                    IsLoggedId = false;
                                    fLoginOperation.LoginSuccess = false;
                                    fLoginOperation.IsCanceled = true;
                                    if (fCompletedCallBack != null)
                                        fCompletedCallBack(fLoginOperation);
                                }
                            };
                            window.ShowDialog();
                        }
                    }
                    else
                    {
                        // The callback runs before the alert is shown, so the caller already sees
                        // the failed operation when the message appears.
                        fIsLoggingIn = false;
                        fLoginOperation.IsComplete = true;
                        IsLoggedId = false;
                        fLoginOperation.LoginSuccess = false;
                        fLoginOperation.IsCanceled = true;
                        if (fCompletedCallBack != null)
                            fCompletedCallBack(fLoginOperation);
                        RadWindow.Alert(ErrorResources.NoModule);
                    }
                };
                // Raised when the email and password are refused; resets the state and reports
                // failure before showing the message.
                w.AccessDenied = () =>
                {
                    fIsLoggingIn = false;
                    fLoginOperation.IsComplete = true;
                    IsLoggedId = false;
                    fLoginOperation.LoginSuccess = false;
                    fLoginOperation.IsCanceled = true;
                    if (fCompletedCallBack != null)
                        fCompletedCallBack(fLoginOperation);
                    RadWindow.Alert("Connexion impossible avec cette adresse courriel et le mot de passe saisi.");
                };
                // On success, keeps the token and private key both in this instance, where
                // SaveSession may persist them, and in SessionToken, then moves to Load on the UI
                // dispatcher.
                w.LoginCompleted = (token, privateKey, personInfo) =>
                {
                    fAccessToken = token;
                    fPrivateKey = privateKey;
                    SessionToken.AccessToken = token;
                    SessionToken.PrivateKey = privateKey;
                    Deployment.Current.Dispatcher.BeginInvoke(() => { Load(true, personInfo.prenom, personInfo.nom, personInfo.clientId, personInfo.id, personInfo.admin); });
                };
                // Must run after every handler above is assigned, since it starts the exchange
                // that raises them.
                w.SetToken();
            }
            catch
            {
                // Only exceptions thrown while setting up the handlers reach this catch; failures
                // inside later callbacks are not caught here, and the caller receives null.
                return null;
            }

            return fLoginOperation;
        }

        /// <summary>
        /// Completes a login: it resets the feature flags and decides IsLoggedId from success. On
        /// success it copies the identity into the session and persists it. It marks the operation
        /// complete and invokes the per-call callback. Then it either starts the client loads or
        /// invokes Completed.
        /// </summary>
        void Load(bool success, string prenom, string nom, int clientId, string personneId, bool admin)
        {
            try
            {
                IsSynchroEnfantin = false;
                IsSynchroGestionnaire = false;
                IsSynchroLogiCentre = false;
                IsSynchroAvantGarde = false;
                IsSynchroAcomba = false;
                IsExportEnfantEnfantin = false;
                IsExportEnfantGestionnaire = false;
                IsExportEmployeEnfantin = false;
                IsExportEmployeGestionnaire = false;
                IsExportEmployeAcomba = false;
                IsManualImportActivated = false;
                IsAllManualImportActivated = false;

                // Forced to true on every login, so IsLoggedId depends only on success.
                GoodVersion = true;
                fLoginOperation.LoginSuccess = success;
                IsLoggedId = fLoginOperation.LoginSuccess && GoodVersion;
                fLoginOperation.IsCanceled = fLoginCancel;

                if (IsLoggedId)
                {
                    fName = prenom + " " + nom;
                    Prenom = prenom;
                    fAdmin = (admin ? 1 : 0);
                    Nom = nom;
                    NomPrenom = nom + " " + prenom;
                    fId = personneId;
                    fBC = clientId;
                    SessionToken.NotAuthorized = false;
                    OnPropertyChanged("Name");
                    // Persists the identity, depending on RememberMe and StayConnected, before the
                    // callback runs.
                    SaveSession();
                }
            } catch
            {
                // An exception while filling the session marks the login unsuccessful; IsLoggedId
                // keeps whatever value it already received.
                fLoginOperation.LoginSuccess = false;
            }
            fIsLoggingIn = false;
            fLoginOperation.IsComplete = true;

            // The per-call callback runs before the client row, the domain values and the feature
            // flags have loaded, so those still hold their reset values at this point.
            if (fCompletedCallBack != null)
            {
                fCompletedCallBack(fLoginOperation);
            }

            // With a logged-in user and a positive client id, Completed is deferred until LoadBc
            // runs. In every other case it is invoked here immediately.
            if (IsLoggedId && BC > 0)
            {
                LoadBcInfo();
                RefreshDVInfo();
                _Agente = false;

                SetGlobalOptions();
            }
            else
            {
                if (fCompleted != null)
                {
                    fCompleted(fLoginOperation);
                }
            }


        }

        /// <summary>
        /// Starts independent asynchronous count queries and sets one flag from each result as it
        /// arrives; there is no ordering between them and no signal when all have finished. A null
        /// reader or null result leaves the flag false.
        /// </summary>
        private void SetGlobalOptions()
        {
            WebCommand cmd = new WebCommand();
            // Counts milieu_familial rows of this client with statut 208 in which this user
            // appears as either agent; a count above zero sets _Agente.
            cmd.CommandText = "Select count(*) from milieu_familial where bc_id = " + this.BC.ToSql() + " and statut = 208 and ( agente_ped_id = '" + EscapeSql(this.Id) + "' or agente_conf_id = '" + EscapeSql(this.Id) + "')";
            cmd.ExecuteScalar(r =>
            {
                var oReturn = r.ReadResult();
                if (oReturn != null)
                    this._Agente = Convert.ToInt32(oReturn) > 0;

            });

            WebCommand cmd1 = new WebCommand();
            // Counts import configurations whose name contains the given text, linked to this
            // client either directly on bc_remote_access or through bc_remote_access_database. The
            // union keeps both paths, so any match on either gives a count above zero. The same
            // query is repeated for the gestionnaire, logicentre and AvantGarde names.
            cmd1.CommandText = string.Format(@"select count(*)
                            from
                            (
                            select d.name
                            from bc_remote_access r 
                            join import_database_cfg d on d.id = r.import_database_cfg_id 
                            where bc_id = {0} and d.name like '%{1}%'
                            union all
                            select d.name
                            from bc_remote_access r 
                            join bc_remote_access_database rd on rd.bc_remote_access_id = r.id
                            join import_database_cfg d on d.id = rd.import_database_cfg_id 
                            where r.bc_id = {0} and d.name like '%{1}%')a", this.BC.ToSql(), "enfantin");
            cmd1.ExecuteScalar(r =>
            {
                if (r != null)
                {
                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {
                        int result = Convert.ToInt32(oReturn);
                        IsSynchroEnfantin = result > 0;
                    }
                    else IsSynchroEnfantin = false;
                }
                else
                    IsSynchroEnfantin = false;
            });

            WebCommand cmd2 = new WebCommand();
            cmd2.CommandText = string.Format(@"select count(*)
                            from
                            (
                            select d.name
                            from bc_remote_access r 
                            join import_database_cfg d on d.id = r.import_database_cfg_id 
                            where bc_id = {0} and d.name like '%{1}%'
                            union all
                            select d.name
                            from bc_remote_access r 
                            join bc_remote_access_database rd on rd.bc_remote_access_id = r.id
                            join import_database_cfg d on d.id = rd.import_database_cfg_id 
                            where r.bc_id = {0} and d.name like '%{1}%')a", this.BC.ToSql(), "gestionnaire");
            cmd2.ExecuteScalar(r =>
            {
                if (r != null)
                {
                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {
                        int result = Convert.ToInt32(oReturn);
                        IsSynchroGestionnaire = result > 0;
                    }
                    else IsSynchroGestionnaire = false;
                }
                else
                    IsSynchroGestionnaire = false;
            });

            WebCommand cmd3 = new WebCommand();

            cmd3.CommandText = string.Format(@"select count(*)
                            from
                            (
                            select d.name
                            from bc_remote_access r 
                            join import_database_cfg d on d.id = r.import_database_cfg_id 
                            where bc_id = {0} and d.name like '%{1}%'
                            union all
                            select d.name
                            from bc_remote_access r 
                            join bc_remote_access_database rd on rd.bc_remote_access_id = r.id
                            join import_database_cfg d on d.id = rd.import_database_cfg_id 
                            where r.bc_id = {0} and d.name like '%{1}%')a", this.BC.ToSql(), "logicentre");
            cmd3.ExecuteScalar(r =>
            {
                if (r != null)
                {
                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {
                        int result = Convert.ToInt32(oReturn);
                        IsSynchroLogiCentre = result > 0;
                    }
                    else IsSynchroLogiCentre = false;
                }
                else
                    IsSynchroLogiCentre = false;
            });

            WebCommand cmd3bis = new WebCommand();

            cmd3bis.CommandText = string.Format(@"select count(*)
                            from
                            (
                            select d.name
                            from bc_remote_access r 
                            join import_database_cfg d on d.id = r.import_database_cfg_id 
                            where bc_id = {0} and d.name like '%{1}%'
                            union all
                            select d.name
                            from bc_remote_access r 
                            join bc_remote_access_database rd on rd.bc_remote_access_id = r.id
                            join import_database_cfg d on d.id = rd.import_database_cfg_id 
                            where r.bc_id = {0} and d.name like '%{1}%')a", this.BC.ToSql(), "AvantGarde");

            cmd3bis.ExecuteScalar(r =>
            {
                if (r != null)
                {
                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {
                        int result = Convert.ToInt32(oReturn);
                        IsSynchroAvantGarde = result > 0;
                    }
                    else IsSynchroAvantGarde = false;
                }
                else
                    IsSynchroAvantGarde = false;
            });

            WebCommand cmd3ter = new WebCommand();

            // Counts bc_remote_access rows for this client with acomba_ft = 1.
            cmd3ter.CommandText = string.Format(@"select count(*)                                                        
                            from bc_remote_access r                             
                            where bc_id = {0} and acomba_ft = 1", this.BC.ToSql());

            cmd3ter.ExecuteScalar(r =>
            {
                if (r != null)
                {
                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {
                        int result = Convert.ToInt32(oReturn);
                        IsSynchroAcomba = result > 0;
                    }
                    else IsSynchroAcomba = false;
                }
                else
                    IsSynchroAcomba = false;
                // The Acomba employee export flag always mirrors the synchronisation flag.
                IsExportEmployeAcomba = IsSynchroAcomba;

                if (AcombaDefined != null) AcombaDefined();
            });
            WebCommand cmd4 = new WebCommand();
            // Counts links through bc_remote_access_database to import configuration id 18, using
            // the BC of the global Session.SessionManager. The two queries that follow do the same
            // for ids 39 and 40.
            cmd4.CommandText = string.Format(@"select count(*)
                            from bc_remote_access r 
                            join bc_remote_access_database rd on rd.bc_remote_access_id = r.id
                            join import_database_cfg d on d.id = rd.import_database_cfg_id 
                            where r.bc_id = {0} and d.id = {1}", Session.SessionManager.BC.ToSql(), "18");

            cmd4.ExecuteScalar(r =>
            {
                if (r != null)
                {
                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {
                        int result = Convert.ToInt32(oReturn);
                        IsExportEnfantEnfantin = result > 0;
                    }
                    else IsExportEnfantEnfantin = false;
                }
                else
                    IsExportEnfantEnfantin = false;
            });

            WebCommand cmd5 = new WebCommand();
            // Counts this client's remote access version rows whose version string compares as
            // greater than or equal to 3.0.1.
            cmd5.CommandText = string.Format(@"select count(*) from bc_remote_access_version v join bc_remote_access r on r.id = v.bc_remote_access_id and r.bc_id = {0} where v.version >= '3.0.1'", Session.SessionManager.BC.ToSql());
            cmd5.ExecuteScalar(r =>
            {
                if (r != null)
                {

                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {

                        int result = Convert.ToInt32(oReturn);


                        IsManualImportActivated = result > 0;
                        // Reset before the second query, so IsAllManualImportActivated reads false
                        // until that query answers.
                        IsAllManualImportActivated = false;

                        if (IsManualImportActivated)
                        {
                            WebCommand cmd5b = new WebCommand();
                            // Counts all version rows for the client. All manual import is active
                            // only when every row passed the version test, for example 3 of 3
                            // gives true and 2 of 3 gives false.
                            cmd5b.CommandText = string.Format(@"select count(*) from bc_remote_access_version v join bc_remote_access r on r.id = v.bc_remote_access_id and r.bc_id = {0}", Session.SessionManager.BC.ToSql());
                            cmd5b.ExecuteScalar(r2 =>
                            {
                                if (r2 != null)
                                {
                                    var oReturn2 = r2.ReadResult();
                                    if (oReturn2 != null)
                                    {

                                        int result2 = Convert.ToInt32(oReturn2);
                                        IsAllManualImportActivated = result2 == result;
                                    }
                                    else IsAllManualImportActivated = false;
                                }
                                else
                                    IsAllManualImportActivated = false;
                            });
                        }
                    }
                    else IsManualImportActivated = false;
                }
                else
                    IsManualImportActivated = false;
            });

            WebCommand cmd6 = new WebCommand();
            cmd6.CommandText = string.Format(@" select count(*)
                            from bc_remote_access r 
                            join bc_remote_access_database rd on rd.bc_remote_access_id = r.id
                            join import_database_cfg d on d.id = rd.import_database_cfg_id 
                            where r.bc_id = {0} and d.id = {1}", Session.SessionManager.BC.ToSql(), "39");
            cmd6.ExecuteScalar(r =>
            {
                if (r != null)
                {
                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {
                        int result = Convert.ToInt32(oReturn);
                        IsExportEnfantGestionnaire = result > 0;
                    }
                    else IsExportEnfantGestionnaire = false;
                }
                else
                    IsExportEnfantGestionnaire = false;
            });

            WebCommand cmd7 = new WebCommand();
            cmd7.CommandText = string.Format(@" select count(*)
                            from bc_remote_access r 
                            join bc_remote_access_database rd on rd.bc_remote_access_id = r.id
                            join import_database_cfg d on d.id = rd.import_database_cfg_id 
                            where r.bc_id = {0} and d.id = {1}", Session.SessionManager.BC.ToSql(), "40");
            cmd7.ExecuteScalar(r =>
            {
                if (r != null)
                {
                    var oReturn = r.ReadResult();
                    if (oReturn != null)
                    {
                        int result = Convert.ToInt32(oReturn);
                        IsExportEmployeGestionnaire = result > 0;
                    }
                    else IsExportEmployeGestionnaire = false;
                }
                else
                    IsExportEmployeGestionnaire = false;
            });
            // Roles arrive asynchronously; until then IsAssurance, IsAdministration and
            // IsRemplacement return false.
            RolePersonneRow.LoadAsync(Id, rows =>
            {
                Roles = rows;
            });
            
            
            // Cleared first so it stays false when the client has no sms_bc row.
            IsMessagerActive = false;
            WebCommand cmd8 = new WebCommand();
            cmd8.CommandText = "Select count(*) from sms_bc where bc_id = " + this.BC.ToSql();
            cmd8.ExecuteScalar(r =>
            {
                var oReturn = r.ReadResult();
                if (oReturn != null)
                    this.IsMessagerActive = Convert.ToInt32(oReturn) > 0;

            });

        }

        /// <summary>
        /// True when any loaded role has the Assurance id; false while Roles is still null. The two
        /// properties below follow the same rule for Admin and Remplacement.
        /// </summary>
        public bool IsAssurance
        {
            get
            {
                if (Roles == null) return false;
                return Roles.Count(a => a.RoleId == (int)RoleSyvorio.Assurance) > 0;
            }
        }

        public bool IsAdministration
        {
            get
            {
                if (Roles == null) return false;
                return Roles.Count(a => a.RoleId == (int)RoleSyvorio.Admin) > 0;
            }
        }

        public bool IsRemplacement
        {
            get
            {
                if (Roles == null) return false;
                return Roles.Count(a => a.RoleId == (int)RoleSyvorio.Remplacement) > 0;
            }
        }

        /// <summary>
        /// Set only by the role load in SetGlobalOptions; null before the first login completes.
        /// </summary>
        public List<RolePersonneRow> Roles { get; private set; }

        /// <summary>
        /// Starts six dataset loads, one per suivi_type, each restricted to the current client.
        /// Each load reports to its own callback, which fills the matching field when the data
        /// arrives. Nothing in the login path calls this method.
        /// </summary>
        public void LoadSuiviInfo()
        {
            fAss = new SuiviDataset();

            // Appended after the type condition; BC is formatted directly with ToString.
            string filter = "  and a.bc_id = " + this.BC.ToString();
            fAss.Filter = " a.suivi_type = " + ((int)Valeurs.SUIVES_ASSURANCE_RESP_CIVILE).ToString() + filter;
            fAss.Initialize(new DataLoadedEvent(LoadSuiviAss));
            fAss.Load();

            fFormation = new SuiviDataset();
            fFormation.Filter = " a.suivi_type = " + ((int)Valeurs.SUIVES_FORMATION_SECOURISME).ToString() + filter;
            fFormation.Initialize(new DataLoadedEvent(LoadSuiviFormation));
            fFormation.Load();

            fAutres = new SuiviDataset();
            fAutres.Filter = " a.suivi_type = " + ((int)Valeurs.SUIVES_AUTRE_OBLIGATION).ToString() + filter ;
            fAutres.Initialize(new DataLoadedEvent(LoadSuiviAutres));
            fAutres.Load();

            fReconnaissance = new SuiviDataset();
            fReconnaissance.Filter = " a.suivi_type = " + ((int)Valeurs.SUIVES_RECONNAISANCE).ToString() + filter;
            fReconnaissance.Initialize(new DataLoadedEvent(LoadSuiviReconnaissance));
            fReconnaissance.Load();

            fEmpechement = new SuiviDataset();
            fEmpechement.Filter = " a.suivi_type = " + ((int)Valeurs.SUIVES_EMPECHEMENT_EXPLOITATION).ToString() + filter;
            fEmpechement.Initialize(new DataLoadedEvent(LoadSuiviEmpechement));
            fEmpechement.Load();

            fContravention = new SuiviDataset();
            fContravention.Filter = " a.suivi_type = " + ((int)Valeurs.SUIVES_CONTRAVENTION).ToString() + filter; ;
            fContravention.Initialize(new DataLoadedEvent(LoadSuiviContravention));
            fContravention.Load();
        }

        BcDataset fBcDataset;
        DomaineValeurDataset fDVDataset;
        bool fRememberMe;
        bool fIsLoggingIn;
        LoginOperation fLoginOperation;
        LoginOperation_Completed fCompletedCallBack;

        /// <summary>
        /// Signature shared by the per-call login callback and the Completed handler; both receive
        /// the same LoginOperation.
        /// </summary>
        public delegate void LoginOperation_Completed(LoginOperation loginOperation);

        LoginOperation_Completed fCompleted;
        CompletedEvents fLogoutCompleted;

        /// <summary>
        /// Loads the client row during login; its callback LoadBc also fires Completed.
        /// </summary>
        void LoadBcInfo()
        {
            fBcDataset = new BcDataset();
            fBcDataset.Initialize(new DataLoadedEvent(LoadBc));
            fBcDataset.Load();
        }

        /// <summary>
        /// Reloads the client row without firing Completed, for use after login.
        /// </summary>
        public void RefreshBcInfo()
        {
            fBcDataset = new BcDataset();
            fBcDataset.Initialize(new DataLoadedEvent(LoadBcRefresh));
            fBcDataset.Load();
        }

        /// <summary>
        /// Keeps the row only when exactly one is returned. A null result returns early, so
        /// Completed is not invoked for that login.
        /// </summary>
        private void LoadBc()
        {
            var a = fBcDataset.Items as IEnumerable<BcRow>;
            if (a == null)
                return;

            if (a.Count() == 1)
                fBcRow = a.ElementAt(0);

            if (fCompleted != null)
            {
                fCompleted(fLoginOperation);
            }
        }

        /// <summary>
        /// Same row handling as LoadBc but never raises Completed; zero or several rows leave the
        /// previous BcRow in place.
        /// </summary>
        private void LoadBcRefresh()
        {
            var a = fBcDataset.Items as IEnumerable<BcRow>;
            if (a == null) return;

            if (a.Count() == 1) 
                fBcRow = a.ElementAt(0);
        }

        /// <summary>
        /// Loads the domain values for the current client with the dataset filter 11 and replaces
        /// Dvs when they arrive.
        /// </summary>
        public void RefreshDVInfo()
        {
            fDVDataset = new DomaineValeurDataset();
            fDVDataset.Initialize(new DataLoadedEvent(LoadDVRefresh));
            fDVDataset.Filter = "11";
            fDVDataset.Load(this.BC);
        }

        /// <summary>
        /// A null result becomes an empty list, so Dvs is non-null after any completed load and
        /// null only before the first one.
        /// </summary>
        private void LoadDVRefresh()
        {
            var a = fDVDataset.Items;
            if (a == null)
                dvs = new List<DomaineValeurOldRow>();
            else dvs = a.Cast<DomaineValeurOldRow>().ToList();
        }

        /// <summary>
        /// Only a result of exactly one row replaces the field; zero or several rows keep the
        /// earlier value. The Reconnaissance, Empechement and Contravention loaders below use the
        /// same rule.
        /// </summary>
        private void LoadSuiviAss()
        {
            var a = fAss.Items;
            if (a == null) return;

            if (a.Count() == 1)
                fSuiviAssRespCivile = a.ElementAt(0);
        }
        /// <summary>
        /// Exposes all formation rows, then walks them in title order to fill the two NomFormation
        /// slots.
        /// </summary>
        private void LoadSuiviFormation()
        {
            fSuiviFormation = fFormation.Items;
            if (fSuiviFormation != null)
            {
                var b = from suivi in fSuiviFormation
                        orderby suivi.Titre
                        select suivi;
                foreach (var c in b)
                {
                    if (c.Assistante || c.Remplacante)
                    {
                        // Fills only empty slots, for example rows titled A, B and C that all
                        // qualify give A and B. Because the slots are not reset here, a second
                        // load keeps the earlier picks.
                        if (fNomFormation1 == null)
                            fNomFormation1 = c;
                        else
                            if (fNomFormation2 == null)
                                fNomFormation2 = c;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the sequence as returned, including null.
        /// </summary>
        private void LoadSuiviAutres()
        {
            fSuiviAutres = fAutres.Items;
        }

        private void LoadSuiviReconnaissance()
        {
            var a = fReconnaissance.Items;
            if (a == null) return;

            if (a.Count() == 1)
                fSuiviReconnaissance = a.ElementAt(0);
        }
        private void LoadSuiviEmpechement()
        {
            var a = fEmpechement.Items;
            if (a == null) return;

            if (a.Count() == 1)
                fSuiviEmpechement = a.ElementAt(0);
        }
        private void LoadSuiviContravention()
        {
            var a = fContravention.Items;
            if (a == null) return;

            if (a.Count() == 1)
                fSuiviContravention = a.ElementAt(0);
        }

        /// <summary>
        /// Clears the stored session, resets the in-memory identity, which also redirects to
        /// MustLogin, and then notifies the per-call callback followed by LogoutCompleted.
        /// RememberMe keeps its last value, so the stored username survives when it was set.
        /// </summary>
        public void Logout(CompletedEvents callback)
        {
            ClearSession();
            InitInfo();
            if (callback != null) callback();
            if (fLogoutCompleted != null) fLogoutCompleted();
        }

        /// <summary>
        /// Collapses the element when no user is logged in and returns the login state. It never
        /// makes an element visible again.
        /// </summary>
        public bool AllowDisplay(UIElement e)
        {
            if (!fIsLoggedId)
            {
                e.Visibility = Visibility.Collapsed;
            }
            return fIsLoggedId;
        }

        /// <summary>
        /// Loads the saved token pair and username into memory; a missing or null entry becomes an
        /// empty string. Call it before AutoLogin, which reads these fields.
        /// </summary>
        public void RestoreSession()
        {
            object stored;
            fAccessToken = settings.TryGetValue("AccessToken", out stored) && stored != null ? stored.ToString() : "";
            fPrivateKey = settings.TryGetValue("PrivateKey", out stored) && stored != null ? stored.ToString() : "";
            fUsername = settings.TryGetValue("Username", out stored) && stored != null ? stored.ToString() : "";
        }

        /// <summary>
        /// Read from storage on every access; empty when absent. The same applies to
        /// WebSyvorioParentToken and Token below.
        /// </summary>
        public string WebSyvorioToken
        {
            get
            {
                object stored;
                return settings.TryGetValue("WebSyvorioToken", out stored) && stored != null ? stored.ToString() : "";
            }
        }

        /// <summary>
        /// Returns the in-memory value, not the stored one; it is empty until DoLogin succeeds or
        /// RestoreSession loads it.
        /// </summary>
        public string AccessToken
        {
            get { return fAccessToken; }
        }

        public string PrivateKey
        {
            get { return fPrivateKey; }
        }

        public string WebSyvorioParentToken
        {
            get
            {
                object stored;
                return settings.TryGetValue("WebSyvorioParentToken", out stored) && stored != null ? stored.ToString() : "";
            }
        }

        public string Token
        {
            get
            {
                object stored;
                return settings.TryGetValue("Token", out stored) && stored != null ? stored.ToString() : "";
            }
        }

        /// <summary>
        /// Reads a per-grid page size saved under "grid" followed by the enum's integer value. A
        /// missing entry or a value that does not parse gives 25.
        /// </summary>
        public int GetDataPagerLimit(SyvorioGrid grid)
        {
            try
            {
                object stored;
                // For example, grid value 3 reads key grid3, and a stored "50" returns 50.
                return settings.TryGetValue("grid" + ((int) grid).ToString(), out stored) && stored != null ? Convert.ToInt32(stored.ToString()) : 25;
            }
            catch
            {
                return 25;
            }
        }

        /// <summary>
        /// Same scheme under the key "Persistent" followed by the integer value, with 0 as the
        /// default and on parse failure.
        /// </summary>
        public int GetPersistentParam(SyvorioPersistent param)
        {
            try
            {
                object stored;
                return settings.TryGetValue("Persistent" + ((int)param).ToString(), out stored) && stored != null ? Convert.ToInt32(stored.ToString()) : 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Stores the value as a string under the key that GetPersistentParam reads; storage errors
        /// are ignored.
        /// </summary>
        public void SavePersistentParam(SyvorioPersistent param, int value)
        {
            try
            {
                settings["Persistent" + ((int)param).ToString()] = value.ToString();
            }
            catch { }

        }

        /// <summary>
        /// Stores the page size as a string under the key that GetDataPagerLimit reads; storage
        /// errors are ignored.
        /// </summary>
        public void SaveDataPagerLimit(SyvorioGrid grid, int limit)
        {
            try
            {
                settings["grid" + ((int)grid).ToString()] = limit.ToString();
            }
            catch { }
        }

        /// <summary>
        /// With RememberMe, saves the name, username, id and Token, plus the token pair when
        /// StayConnected is also set. Without RememberMe, it wipes the stored session instead. Any
        /// storage error is ignored.
        /// </summary>
        public void SaveSession()
        {
            try
            {
                if (fRememberMe)
                {
                    settings["Name"] = fName;
                    settings["Username"] = fUsername;
                    settings["Id"] = fId.ToString();
                    // Without StayConnected, previously stored AccessToken and PrivateKey entries
                    // are not overwritten here.
                    if (fStayConnected)
                    {
                        settings["AccessToken"] = fAccessToken;
                        settings["PrivateKey"] = fPrivateKey;
                    }
                    settings["Token"] = fToken;
                }
                else
                {
                    ClearSession();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resets the session id and blanks every stored session entry, with Id set to -1.
        /// </summary>
        void ClearSession()
        {
            sessionId = "";
            try
            {
                settings["Name"] = "";
                settings["Id"] = "-1";
                // The username is kept while RememberMe is set, so the login form can offer it
                // again after logout.
                if (!fRememberMe)
                    settings["Username"] = "";
                settings["Password"] = "";
                settings["WebSyvorioToken"] = "";
                settings["AccessToken"] = "";
                settings["PrivateKey"] = "";
                settings["Token"] = "";
            }
            catch { }
        }

        /// <summary>
        /// Used by the constructor and Logout. It resets the identity, the tokens and the
        /// login-in-progress state. BC, Roles, the feature flags, RememberMe and StayConnected are
        /// left unchanged.
        /// </summary>
        void InitInfo()
        {
            IsLoggedId = false;
            fName = "";
            fId = "-1";
            fAccessToken = "";
            fUsername = "";
            fPrivateKey = "";
            fIsLoggingIn = false;
        }

    }
}
