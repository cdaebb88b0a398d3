/*
 * Holds one recipient record: an id, the email and personne values, the person's name parts and an
 * email status. Each setter except id first calls the base Row's ClearErrors for that property,
 * stores the value, then calls OnNotify. Both calls take a lambda naming the property, so stale
 * errors are cleared before the new value is announced.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace SyvoRio.Models.Data
{
  public class DestinataireOldRow : Row
  {
    private string fEmail;
    /// <summary>
    /// Text value that the dataset writes to personne_id; Add's reset sets it to "-1".
    /// </summary>
    private string fPersonne;
    private string fNom;
    private string fPrenom;
    private StatutEmail fStatut;

    /// <summary>
    /// id has no ClearErrors or OnNotify calls, so changing it raises no notification. The dataset
    /// copies it by hand and uses it in WHERE clauses.
    /// </summary>
    private int fId;

    public int id
    {
      get { return this.fId; }
      set { this.fId = value; }
    }

    public string Email
    {
      get
      {
        return this.fEmail;
      }
      set
      {
        this.ClearErrors(() => this.Email);
        this.fEmail = value;
        this.OnNotify(() => this.Email);
      }
    }

    public string Personne
    {
        get
        {
            return this.fPersonne;
        }
        set
        {
            this.ClearErrors(() => this.Personne);
            this.fPersonne = value;
            this.OnNotify(() => this.Personne);
        }
    }

    public string Nom
    {
        get
        {
            return this.fNom;
        }
        set
        {
            this.ClearErrors(() => this.Nom);
            this.fNom = value;
            this.OnNotify(() => this.Nom);
        }
    }

    public string Prenom
    {
        get
        {
            return this.fPrenom;
        }
        set
        {
            this.ClearErrors(() => this.Prenom);
            this.fPrenom = value;
            this.OnNotify(() => this.Prenom);
        }
    }

    public StatutEmail Statut
    {
        get
        {
            return this.fStatut;
        }
        set
        {
            this.ClearErrors(() => this.Statut);
            this.fStatut = value;
            this.OnNotify(() => this.Statut);
        }
    }


  }
}
