/*
 * Holds one rider's registration data, mapped to the "Riders" table and bindable through
 * BindableBase. Every text field starts as an empty string. The class builds display strings from
 * the name fields, checks the license suffix for a star marker, and copies the core fields into an
 * exchange Rider. NameForOutput takes the rider's own Tournament, or else Tournament.Instance, and
 * picks the name order from that tournament's NameFormats setting.
 */
using evdaro.Application;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace ShowJumping.Timing.Competition
{
    [Table("Riders")]
    public class Rider : BindableBase
    {
        public int Id { get; set; }
        public Tournament Tournament { get; set; }
        public int RideId{ get; set; }
        public string Code { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Nation { get; set; }
        public string Club { get; set; }
        public string State { get; set; }
        public string Squad { get; set; }
        public string AgeGroup1 { get; set; }
        public string AgeGroup2 { get; set; }
        public string License { get; set; }

        /// <summary>
        /// Every string property starts as an empty string instead of null, while Id, RideId and
        /// Tournament keep their default values.
        /// </summary>
        public Rider()
        {
            Code = "";
            Firstname = "";
            Lastname = "";
            Nation = "";
            Club = "";
            State = "";
            Squad = "";
            AgeGroup1 = "";
            AgeGroup2 = "";
            License = "";
        }

        public override string ToString()
        {
            // For example, Lastname "Meyer", Firstname "Anna" and Nation "GER" give "Meyer Anna
            // (GER)"; an empty Nation gives just "Meyer Anna".
            return Name + (!string.IsNullOrEmpty(Nation) ? " (" + Nation + ")" : "");
        }
        public string Name
        {
            // Always last name first, whatever the tournament setting says; NameForOutput is the
            // variant that follows NameFormats.
            get { return Lastname + " " + Firstname; }
        }

        /// <summary>
        /// Only RideId, the two name parts, Nation and License are copied; Id, Code, Club, State,
        /// Squad and the age groups are left out.
        /// </summary>
        public ShowJumping.Timing.Exchange.Rider ToRideExchange()
        {
            return new ShowJumping.Timing.Exchange.Rider
            {
                RideId = RideId,
                Firstname = Firstname,
                Lastname = Lastname,
                Nation = Nation,
                License = License
            };
        }

        public bool IsLicenseStar
        {
            get
            {
                // True only for a non-empty license ending in "S4", so "12345S4" qualifies and
                // "S4X" does not.
                return !string.IsNullOrEmpty(License) && License.EndsWith("S4");
            }
        }
        public string LicenseStar
        {
            get
            {
                if (!IsLicenseStar)
                    return "";
                return "*";
            }
        }
        public string NameForOutput
        {
            get
            {
                // If neither the rider's own tournament nor the shared instance is set, the fixed
                // last-name-first Name is returned.
                Tournament t = Tournament ?? Tournament.Instance;
                if (t == null)
                    return Name;
                switch (t.Settings.NameFormats)
                {
                    case NameFormats.FirstnameSpaceLastname:
                        return Firstname + " " + Lastname;
                    case NameFormats.LastnameSpaceFirstname:
                        return Lastname + " " + Firstname;
                    case NameFormats.FirstnameSpaceLastnameCapital:
                        // With a null Lastname the ?. yields null, so the result is just the first
                        // name followed by a space.
                        return Firstname + " " + Lastname?.ToUpper();
                    case NameFormats.CapitalLastnameSpaceFirstname:
                        return Lastname?.ToUpper() + " " + Firstname;
                    default:
                        // Any NameFormats value outside these four cases throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
