/*
 * Sends one SQL statement through a WebCommand and reports the outcome. Execute runs the statement
 * given to the constructor and calls UploadComplete with an empty string on success. If reading
 * the result throws a WebException, it shows an alert and logs the failed statement through a
 * second WebCommand.
 */
using System;
using System.Net;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls;

namespace SyvoRio.Helpers
{
    public class MySQLDataUpdater
    {
        /// <summary>
        /// Left unset, success passes silently.
        /// </summary>
        public Action<string> UploadComplete;
        private string fSql;
        private string fUser;

        public MySQLDataUpdater(string user, string sql)
        {
            fSql = sql;
            fUser = user;
        }

        public void Execute()
        {
            WebCommand w = new WebCommand();
            w.CommandText = fSql;

            w.ExecuteNonQuery(result =>
            {
                // A WebException here skips the callback, so code waiting on UploadComplete hears
                // nothing on failure.
                try { result.ReadResult(); }
                catch (WebException) { Error(fSql); return; }

                if (UploadComplete != null)
                    UploadComplete("");
            });

        }

        private void Error(string message)
        {
            Style winStyle = new Style(typeof(RadWindow));
            winStyle.BasedOn = (Style)Application.Current.Resources["RadWindowStyle"];
            // Added to a style built on the app's RadWindowStyle, so the alert stays above other
            // windows.
            Setter b = new Setter(WindowBase.IsTopmostProperty, true);
            winStyle.Setters.Add(b);

            string msg = "Une erreur est survenue lors de l'enregistrement des modifications.\nCertaines informations n'ont pas été enregistrées correctement.\nVous pouvez essayer de les modifier une seconde fois.\n\nCe message a été transmis automatiquement au service à la clientèle\net des vérifications seront effectuées.";
            RadWindow.Alert(new DialogParameters()
            {
                WindowStyle = winStyle,
                Header = ApplicationStrings.Error,
                Content = new TextBlock()
                {
                    Width = 500,
                    TextWrapping = TextWrapping.Wrap,
                    Text = msg
                }
            });

            WebCommand w = new WebCommand();
            w.CommandText = "INSERT INTO CRM_SYVORIO.ERROR_LOG ( type, schema_db, error_message, sql_statement) values ('Application Erreur', schema(), 'Erreur Suivi_date'," + message.ToSql() + " )";
            // With a null callback, the log insert's result is never read.
            w.ExecuteNonQuery(null);
        }

    }
}
