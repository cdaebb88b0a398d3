using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace SyvoRio.Models.Data
{
  public class DestinataireOldRow : Row
  {
    private string fEmail;
    private string fPersonne;
    private string fNom;
    private string fPrenom;
    private StatutEmail fStatut;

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
        this.ClearErrors((Expression<System.Func<string>>) (() => this.Email));
        this.fEmail = value;
        this.OnNotify((Expression<System.Func<string>>) (() => this.Email));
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
            this.ClearErrors((Expression<System.Func<string>>)(() => this.Personne));
            this.fPersonne = value;
            this.OnNotify((Expression<System.Func<string>>)(() => this.Personne));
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
            this.ClearErrors((Expression<System.Func<string>>)(() => this.Nom));
            this.fNom = value;
            this.OnNotify((Expression<System.Func<string>>)(() => this.Nom));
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
            this.ClearErrors((Expression<System.Func<string>>)(() => this.Prenom));
            this.fPrenom = value;
            this.OnNotify((Expression<System.Func<string>>)(() => this.Prenom));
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
            this.ClearErrors((Expression<System.Func<StatutEmail>>)(() => this.Statut));
            this.fStatut = value;
            this.OnNotify((Expression<System.Func<StatutEmail>>)(() => this.Statut));
        }
    }


  }
}
