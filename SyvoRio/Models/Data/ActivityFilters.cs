/*
 * Holds a text value and seven boolean flags as public fields, with no behavior of its own.
 */
namespace SyvoRio.Models.Data
{ 
    using System.Linq.Expressions;

    public class ActivityFilters 
    {
        public string Text;
        public bool IsActivity;
        public bool IsKit;
        public bool IsBricolage;
        public bool IsCollation;
        public bool IsMusique;
        public bool IsRepas;
        public bool IsSyvorio;
    }
}
