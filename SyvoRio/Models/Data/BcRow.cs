/*
 * Holds one editable record with map coordinates, a name, an address, capacity counters and a
 * phone number split into three parts, built on the Row base class. Each property setter passes
 * the property to the base's ClearErrors, RequiredFieldEmpty, CheckNumeric and OnNotify helpers as
 * a lambda expression, so no property name is written as a string. Location and Tel1 are read-only
 * values computed from other fields on every read. The three phone setters announce all the phone
 * properties plus Tel1, so the combined number follows a change to any one part.
 */
using System;
using System.Linq.Expressions;
using Telerik.Windows.Controls.Map;

namespace SyvoRio.Models.Data
{
    public class BcRow : Row
    {
        /// <summary>
        /// Written on each read of Location and never read back, so it only keeps the last Location
        /// built.
        /// </summary>
        Location fLocation;
        double fLongitude;
        double fLattitude;
        string fNom;
        string fPublicKey;
        Int32 fPlaceTotal;
        Int32 fRefreshAffichagePresence;
        Int32 fMMVisite;
        Int32 fDateVisite;
        Int32 fAssociation;
        TypeBC fType;
        Int32 fPlaceDisponible;
        string fAdresse;
        string fCodePostal;
        Int32 fVille;
        /// <summary>
        /// Set to 0 explicitly, which is the same starting value the other Int32 fields get by
        /// default.
        /// </summary>
        Int32 fProvinceId = 0;
        string fVilleDesc;
        string fSuiviAssiduite;
        string fSuiviReclamation;
        string fIndicatif1;
        string fTel1Part1;
        string fTel1Part2;

        /// <summary>
        /// Plain auto-property: unlike the other properties, setting it raises no notification and
        /// clears no errors.
        /// </summary>
        public Int32 id { get; set; }

        /// <summary>
        /// Builds a new Location from Lattitude and then Longitude on every read, so it always
        /// matches the current coordinates. For example, Lattitude 45.5 and Longitude -73.6 give a
        /// Location at 45.5, -73.6. Setting either coordinate notifies only that coordinate, not
        /// Location.
        /// </summary>
        public Location Location { get { fLocation = new Location(this.Lattitude, this.Longitude); return fLocation; } }

        /// <summary>
        /// Returns the instance itself, so the whole row can be read as a single property value.
        /// </summary>
        public object This { get { return this; } }

        public double Longitude
        {
            get { return fLongitude; }
            set
            {
                // The coordinate setters clear errors for their property but run no check on the
                // new value.
                this.ClearErrors(() => this.Longitude);
                fLongitude = value;
                this.OnNotify(() => this.Longitude);
            }
        }

        public double Lattitude
        {
            get { return fLattitude; }
            set
            {
                this.ClearErrors(() => this.Lattitude);
                fLattitude = value;
                this.OnNotify(() => this.Lattitude);
            }
        }

        public string Nom
        {
            get { return fNom; }
            set
            {
                this.ClearErrors(() => this.Nom);
                // The required check receives the incoming value and runs before it is stored. Its
                // message joins the name label with the mandatory-field text.
                this.RequiredFieldEmpty(() => this.Nom, value, BcStrings.NameLabel + ErrorResources.MandatoryField);
                fNom = value;
                this.OnNotify(() => this.Nom);
            }
        }

        public string PublicKey
        {
            get { return fPublicKey; }
            set
            {
                // This setter and the seven after it only store the value and notify. They neither
                // clear errors nor check the value, so no range is enforced here, including places
                // available against total places.
                fPublicKey = value;
                this.OnNotify(() => this.PublicKey);
            }
        }
        
        public Int32 PlaceTotal
        {
            get { return fPlaceTotal; }
            set
            {
                fPlaceTotal = value;
                this.OnNotify(() => this.PlaceTotal);
            }
        }

        public Int32 RefreshAffichagePresence
        {
            get { return fRefreshAffichagePresence; }
            set
            {
                fRefreshAffichagePresence = value;
                this.OnNotify(() => this.RefreshAffichagePresence);
            }
        }
        
        public Int32 MMVisite
        {
            get { return fMMVisite; }
            set
            {
                fMMVisite = value;
                this.OnNotify(() => this.MMVisite);
            }
        }
        
        public Int32 DateVisite
        {
            get { return fDateVisite; }
            set
            {
                fDateVisite = value;
                this.OnNotify(() => this.DateVisite);
            }
        }
        
        public Int32 Association
        {
            get { return fAssociation; }
            set
            {
                fAssociation = value;
                this.OnNotify(() => this.Association);
            }
        }
        
        public TypeBC Type
        {
            get { return fType; }
            set
            {
                fType = value;
                this.OnNotify(() => this.Type);
            }
        }
        
        public Int32 PlaceDisponible
        {
            get { return fPlaceDisponible; }
            set
            {
                fPlaceDisponible = value;
                this.OnNotify(() => this.PlaceDisponible);
            }
        }

        public string Adresse
        {
            get { return fAdresse; }
            set
            {
                this.ClearErrors(() => this.Adresse);
                // Address, postal code and city description each get a required check whose
                // message starts with that field's own label.
                this.RequiredFieldEmpty(() => this.Adresse, value, ApplicationStrings.AddressLabel + ErrorResources.MandatoryField);
                fAdresse = value;
                this.OnNotify(() => this.Adresse);
            }
        }

        public string CodePostal
        {
            get { return fCodePostal; }
            set
            {
                this.ClearErrors(() => this.CodePostal);
                this.RequiredFieldEmpty(() => this.CodePostal, value, ApplicationStrings.PostalCode + ErrorResources.MandatoryField);
                fCodePostal = value;
                this.OnNotify(() => this.CodePostal);
            }
        }

        public Int32 Ville
        {
            get { return fVille; }
            set
            {
                // Ville holds a number and only has its errors cleared; the required check for the
                // city is on VilleDesc.
                this.ClearErrors(() => this.Ville);
                fVille = value;
                this.OnNotify(() => this.Ville);
            }
        }

        public Int32 ProvinceId
        {
            get { return fProvinceId; }
            set
            {
                this.ClearErrors(() => this.ProvinceId);
                fProvinceId = value;
                this.OnNotify(() => this.ProvinceId);
            }
        }

        public string VilleDesc
        {
            get { return fVilleDesc; }
            set
            {
                this.ClearErrors(() => this.VilleDesc);
                this.RequiredFieldEmpty(() => this.VilleDesc, value, ApplicationStrings.City + ErrorResources.MandatoryField);
                fVilleDesc = value;
                this.OnNotify(() => this.VilleDesc);
            }
        }


        public string SuiviAssiduite
        {
            get { return fSuiviAssiduite; }
            set
            {
                this.ClearErrors(() => this.SuiviAssiduite);
                fSuiviAssiduite = value;
                this.OnNotify(() => this.SuiviAssiduite);
            }
        }

        public string SuiviReclamation
        {
            get { return fSuiviReclamation; }
            set
            {
                this.ClearErrors(() => this.SuiviReclamation);
                fSuiviReclamation = value;
                this.OnNotify(() => this.SuiviReclamation);
            }
        }


        /// <summary>
        /// Turns null arguments into empty strings before deciding its result, so callers may pass
        /// phone parts that have not been set.
        /// </summary>
        private bool CheckTelRequired(string ind, string part1, string part2)
        {
            if (ind == null) ind = "";
            if (part1 == null) part1 = "";
            if (part2 == null) part2 = "";
            bool required = false;

            return required;
        }

        public string Indicatif1
        {
            get { return fIndicatif1; }
            set
            {
                this.ClearErrors(() => this.Indicatif1);
                // The value is stored before the checks, and each check receives the value
                // directly. The phone-part messages use the mandatory-field text with no field
                // label.
                fIndicatif1 = value;
                this.CheckNumeric(() => this.Indicatif1, value, ErrorResources.NumericField);
                this.RequiredFieldEmpty(() => this.Indicatif1, value, ErrorResources.MandatoryField);
                if (CheckTelRequired(this.Indicatif1, this.Tel1Part1, this.Tel1Part2))
                {
                    RequiredFieldEmpty(() => this.Indicatif1, value, ErrorResources.MandatoryField);
                    RequiredFieldEmpty(() => this.Tel1Part1, value, ErrorResources.MandatoryField);
                    RequiredFieldEmpty(() => this.Tel1Part2, value, ErrorResources.MandatoryField);
                }
                // Tel1 is built from all three parts, so a change to any part is announced for
                // every part and for the combined number.
                this.OnNotify(() => this.Indicatif1);
                this.OnNotify(() => this.Tel1Part1);
                this.OnNotify(() => this.Tel1Part2);
                this.OnNotify(() => this.Tel1);
            }
        }

        public string Tel1Part1
        {
            get { return fTel1Part1; }
            set
            {
                // Same order as the Indicatif1 setter: clear errors, store, numeric check,
                // required check, then notify all the phone properties.
                this.ClearErrors(() => this.Tel1Part1);
                fTel1Part1 = value;
                this.CheckNumeric(() => this.Tel1Part1, value, ErrorResources.NumericField);
                this.RequiredFieldEmpty(() => this.Tel1Part1, value, ErrorResources.MandatoryField);
                if (CheckTelRequired(this.Indicatif1, this.Tel1Part1, this.Tel1Part2))
                {
                    RequiredFieldEmpty(() => this.Indicatif1, value, ErrorResources.MandatoryField);
                    RequiredFieldEmpty(() => this.Tel1Part1, value, ErrorResources.MandatoryField);
                    RequiredFieldEmpty(() => this.Tel1Part2, value, ErrorResources.MandatoryField);
                }
                this.OnNotify(() => this.Indicatif1);
                this.OnNotify(() => this.Tel1Part1);
                this.OnNotify(() => this.Tel1Part2);
                this.OnNotify(() => this.Tel1);
            }
        }

        public string Tel1Part2
        {
            get { return fTel1Part2; }
            set
            {
                // Follows the same order as the other two phone setters, so the three parts behave
                // alike whichever one is edited.
                this.ClearErrors(() => this.Tel1Part2);
                fTel1Part2 = value;
                this.CheckNumeric(() => this.Tel1Part2, value, ErrorResources.NumericField);
                this.RequiredFieldEmpty(() => this.Tel1Part2, value, ErrorResources.MandatoryField);
                if (CheckTelRequired(this.Indicatif1, this.Tel1Part1, this.Tel1Part2))
                {
                    RequiredFieldEmpty(() => this.Indicatif1, value, ErrorResources.MandatoryField);
                    RequiredFieldEmpty(() => this.Tel1Part1, value, ErrorResources.MandatoryField);
                    RequiredFieldEmpty(() => this.Tel1Part2, value, ErrorResources.MandatoryField);
                }
                this.OnNotify(() => this.Indicatif1);
                this.OnNotify(() => this.Tel1Part1);
                this.OnNotify(() => this.Tel1Part2);
                this.OnNotify(() => this.Tel1);
            }
        }

        /// <summary>
        /// Reads the backing fields directly. It returns "(ind) part1-part2" only when no part is
        /// null, empty or exactly "0", and an empty string otherwise. For example, 514, 555 and
        /// 1234 give "(514) 555-1234", while 514, 0 and 1234 give "".
        /// </summary>
        public string Tel1 { get { if (this.fIndicatif1 != "0" && this.fTel1Part1 != "0" && this.fTel1Part2 != "0") if (!string.IsNullOrEmpty(this.fIndicatif1) && !string.IsNullOrEmpty(this.fTel1Part1) && !string.IsNullOrEmpty(this.fTel1Part2)) return "(" + this.fIndicatif1 + ") " + this.fTel1Part1 + "-" + this.fTel1Part2; return ""; } }

    }
}
