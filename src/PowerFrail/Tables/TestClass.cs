/*
 * Maps one row of the Tests table, holding one assessment of a patient at a moment in time: the
 * weight and height measured then, plus results for each exercise. Result columns without NotNull
 * fall back to zero when they are never set.
 */
using SQLite;
using System;

namespace PowerFrail.Tables
{
    [Table("Tests")]
    public class TestClass
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [NotNull]
        public string Type { get; set; }
        /// <summary>
        /// Holds a PatientClass Id, but no relation attribute is declared, so only the code that
        /// writes rows keeps this link valid.
        /// </summary>
        [NotNull]
        public int PatientId { get; set; }
        [NotNull]
        public DateTime TestDate { get; set; }
        /// <summary>
        /// Weight and Height are stored on each test, separately from the patient's own Weight and
        /// Height columns.
        /// </summary>
        [NotNull]
        public int Weight { get; set; }
        [NotNull]
        public double Height { get; set; }
        public double IMCValue { get; set; }
        public double ChairHeight { get; set; }
        public int ChairRepetitions { get; set; }
        public double ChairTime { get; set; }
        public int OldChairRepetitions { get; set; }
        public double OldChairTime { get; set; }
        public double BalanceTandemCompleto { get; set; }
        public double BalanceSemiTandem { get; set; }
        public double BalancePiesJuntos { get; set; }
        public double BalanceValue { get; set; }
        public double HandGripValue { get; set; }
        public double WalkTime { get; set; }
        public double OldWalkTime { get; set; }
        public double WalkValue { get; set; }
        public double Pase { get; set; }
        public double PaseOne { get; set; }
        public double PaseTwo { get; set; }
        public double PaseWork { get; set; }
        public string Video { get; set; }
        public double Dxa { get; set; }

        /// <summary>
        /// Puts the day before the month, and the "00" format still prints every digit of a
        /// four-digit year, e.g. Type "X" on day 5, month 3 at 9:07:02 gives "X 05/03/&lt;year&gt;
        /// 09:07:02".
        /// </summary>
        public string TestName { get { return Type + " " + string.Format("{0:00}/{1:00}/{2:00} {3:00}:{4:00}:{5:00}", TestDate.Day, TestDate.Month, TestDate.Year, TestDate.Hour, TestDate.Minute, TestDate.Second); } }
    }
}
