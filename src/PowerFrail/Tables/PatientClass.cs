/*
 * Maps one row of the Patients table through sqlite-net attributes, with an auto-incremented Id
 * and mostly required columns, and adds a display name and an age calculation that are computed on
 * each read.
 */
using SQLite;
using System;

namespace PowerFrail.Tables
{
    [Table("Patients")]
    public class PatientClass
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string PatientCode { get; set; }
        [MaxLength(255), NotNull]
        public string Name { get; set; }
        [MaxLength(255)]
        public string LastName { get; set; }
        [MaxLength(255), NotNull]
        public string Sex { get; set; }
        [NotNull]
        public DateTime BirthDate { get; set; }
        [NotNull]
        public double Height { get; set; }
        [NotNull]
        public int Weight { get; set; }

        /// <summary>
        /// A null LastName still yields Name followed by a trailing space, because string
        /// concatenation treats null as empty.
        /// </summary>
        public string FullName { get { return Name + " " + LastName; } }

        /// <summary>
        /// The code in parentheses is appended only when PatientCode is non-empty, e.g. "A B (X1)"
        /// versus "A B".
        /// </summary>
        public string FullPatient { get { return Name + " " + LastName + (!string.IsNullOrEmpty(PatientCode) ? " (" + PatientCode + ")" : ""); } }

        /// <summary>Age in whole calendar years on the given date</summary>
        public int AgeAt(DateTime date)
        {
            int age = date.Year - BirthDate.Year;
            // Lowers the year difference when this year's birthday is still ahead, e.g. born in
            // June and asked in March 24 years later gives 24, then 23.
            if (BirthDate.AddYears(age) > date)
                age--;
            return age;
        }
    }
}
