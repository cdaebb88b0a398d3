/*
 * Holds one e-mail record as a bindable row. Each property setter first calls the inherited
 * ClearErrors for that property. Sujet and Message also call RequiredFieldEmpty with the
 * mandatory-field message. Every setter then stores the value and calls OnNotify. The sender
 * first-name and last-name setters also notify the computed PrenomNom, so bound views refresh it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SyvoRio;
using SyvoRio.Helpers;



namespace SyvoRio.Models.Data
{
	public class EmailOldRow : Row
	{
		/// <summary>
		/// id is a plain auto-property, so changing it raises no notification and runs no error
		/// checks.
		/// </summary>
		public string id { get; set; }

	    private string fSujet;
		public string Sujet
		{
			get
			{
				return fSujet;
			}
			set
			{
                this.ClearErrors(() => this.Sujet);
				this.RequiredFieldEmpty(() => this.Sujet, value, ErrorResources.MandatoryField );
				fSujet = value;
				this.OnNotify(() => this.Sujet);
			}
		}

	    private DateTime fDate;
		public DateTime Date
		{
			get
			{
				return fDate;
			}
			set
			{
                this.ClearErrors(() => this.Date);
				fDate = value;
				this.OnNotify(() => this.Date);
			}
		}

	    private string fMessage;
		public string Message
		{
			get
			{
				return fMessage;
			}
			set
			{
                this.ClearErrors(() => this.Message);
				this.RequiredFieldEmpty(() => this.Message, value, ErrorResources.MandatoryField );
				fMessage = value;
				this.OnNotify(() => this.Message);
			}
		}

        /// <summary>
        /// Statut starts at 0 until a value is set.
        /// </summary>
        private int fStatut  = 0;
		public int Statut
		{
			get
			{
				return fStatut;
			}
			set
			{
                this.ClearErrors(() => this.Statut);
				fStatut = value;
				this.OnNotify(() => this.Statut);
			}
		}

	    private string fPersonne;
		public string Personne
		{
			get
			{
				return fPersonne;
			}
			set
			{
                this.ClearErrors(() => this.Personne);
				fPersonne = value;
				this.OnNotify(() => this.Personne);
			}
		}

	    private string fExpediteur;
		public string Expediteur
		{
			get
			{
				return fExpediteur;
			}
			set
			{
                this.ClearErrors(() => this.Expediteur);
				fExpediteur = value;
				this.OnNotify(() => this.Expediteur);
			}
		}

        private string fExpediteurNom;
        public string ExpediteurNom
        {
            get
            {
                return fExpediteurNom;
            }
            set
            {
                this.ClearErrors(() => this.ExpediteurNom);
                fExpediteurNom = value;
                this.OnNotify(() => this.ExpediteurNom);
                // PrenomNom has no setter, so its change is announced here and in the
                // ExpediteurPrenom setter.
                this.OnNotify(() => this.PrenomNom);
            }
        }

        private string fExpediteurPrenom;
        public string ExpediteurPrenom
        {
            get
            {
                return fExpediteurPrenom;
            }
            set
            {
                this.ClearErrors(() => this.ExpediteurPrenom);
                fExpediteurPrenom = value;
                this.OnNotify(() => this.ExpediteurPrenom);
                this.OnNotify(() => this.PrenomNom);
            }
        }

        public string PrenomNom
        {
            get
            {
                // Joins first name, a space and last name, e.g. "A" and "B" give "A B"; string
                // concatenation treats a null part as empty, so with neither set the result is a
                // single space.
                return this.fExpediteurPrenom + " " + this.fExpediteurNom;
            }
        }
	}
}
