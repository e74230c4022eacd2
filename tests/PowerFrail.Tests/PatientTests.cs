/*
 * Tests of patients from Home, each on a new Phone with its own home folder. They cover the
 * language choice surviving a restart, the checks made when a patient is created, accent-blind
 * search of the patient list, editing details with the age worked out again, and deleting a
 * patient along with its tests, confirmed in the SQLite file itself.
 */
using System;
using System.IO;
using SQLite;
using PowerFrail.Tables;
using Xunit;
using static PowerFrail.Tests.Phone;

namespace PowerFrail.Tests
{
    public class PatientTests
    {
        [Fact]
        public void HomeSwitchesLanguageKeepsItAfterARestartAndShowsTheInfoPopup()
        {
            var phone = new Phone();
            Assert.Contains(Text("CreatePatientText"), phone.Screen);

            // Tapping the unselected English flag changes the texts at once. Start then restarts
            // the program on the same home folder, so English must have been stored there to still
            // show afterwards.
            Assert.Contains(Text("CreatePatientText", "en-GB"), phone.Do("tap en_no_seleccionada"));
            phone.Start();
            Assert.Contains(Text("LoadPatientText", "en-GB"), phone.Screen);

            Assert.Contains(Text("InfoText", "en-GB"), phone.Do("tap (i)"));
            // "outside" taps beside the info popup, which closes it.
            Assert.DoesNotContain(Text("InfoText", "en-GB"), phone.Do("outside"));
        }

        [Fact]
        public void CreatingAPatientChecksTheCodeAndTheNamesThenShowsItsDetails()
        {
            var phone = new Phone();
            // The checks come in order: a code with a hyphen is refused first, then a missing
            // name, then a missing last name. Each alert must be closed with OK before more can be
            // typed. Fields 3, 4 and 5 are the code, name and last name.
            phone.Do("tap " + Text("CreatePatientText"), "type 3 A-1", "tap " + Text("CreatePatientText"));
            Assert.Equal(Text("AlertCodePatientText"), phone.Platform.PendingQuestion.Message);
            phone.Do("OK", "type 3 A1", "tap " + Text("CreatePatientText"));
            Assert.Equal(Text("AlertNameText"), phone.Platform.PendingQuestion.Message);
            phone.Do("OK", "type 4 Ana", "tap " + Text("CreatePatientText"));
            Assert.Equal(Text("AlertLastnameText"), phone.Platform.PendingQuestion.Message);

            // No sex is tapped and the patient is still shown as a woman. Height and weight are
            // never picked, yet creation succeeds.
            var screen = phone.Do("OK", "type 5 Gómez", "date 8 1950-03-01", "tap " + Text("CreatePatientText"));
            Assert.Contains(Text("PatientDetailsText"), screen);
            Assert.Contains("Gómez", screen);
            Assert.Contains(Text("WomanPatientText"), screen);
            Assert.Contains(Text("NoTestHistoryText"), screen);
        }

        [Fact]
        public void ThePatientListIsSearchedWithOrWithoutAccentsAndOpensAPatient()
        {
            var phone = new Phone();
            phone.CreatePatient("María", "Pérez");
            phone.Do("tap icono_home");
            phone.CreatePatient("Juan", "López", "Hombre");
            phone.Do("tap icono_home", "tap " + Text("LoadPatientText"));
            // The codes M1 and J1 come from CreatePatient, which uses the name's first letter
            // followed by 1.
            Assert.Contains("María Pérez (M1)", phone.Screen);
            Assert.Contains("Juan López (J1)", phone.Screen);

            // A lower-case search without accents still finds María Pérez and leaves out Juan
            // López.
            var screen = phone.Do("type 3 maria perez");
            Assert.Contains("María Pérez", screen);
            Assert.DoesNotContain("Juan López", screen);

            screen = phone.Do("tap María Pérez");
            Assert.Contains(Text("PatientDetailsText"), screen);
            Assert.Contains("Pérez", screen);
        }

        [Fact]
        public void PatientDetailsAreEditedAndThePatientIsDeletedWithItsTestsAfterTheConfirmation()
        {
            var phone = new Phone();
            phone.CreatePatient("Ana", "Ruiz");
            Assert.Contains("76" + Text("AgeSeveralText"), phone.Screen);

            // A birth date five days short of 76 years gives an age of 75, since the age counts
            // only whole years completed.
            var birthDate = DateTime.Today.AddYears(-76).AddDays(5);
            phone.Do("tap " + Text("EditText"), "type 5 Ruiz Soto", "date 8 " + birthDate.ToString("yyyy-MM-dd"), "tap " + Text("SaveChangesText"));
            Assert.Contains("Ruiz Soto", phone.Screen);
            Assert.Contains("75" + Text("AgeSeveralText"), phone.Screen);

            phone.StartSts("ManualDataText");
            // Manual data is entered for the STS, then the test is closed and the app returns to
            // the details, whose history must now list an STS entry.
            phone.Do("type 3 5", "type 4 10", "tap " + Text("ContinueText"), "tap OK", "tap icono_persona");
            Assert.Contains("STS ", phone.Screen);

            // Answering No to the delete question keeps the patient. Yes removes it and leaves the
            // app on a screen that offers LoadPatientText.
            phone.Do("tap " + Text("DeleteText"), Text("NoText"));
            Assert.Contains("Ruiz Soto", phone.Screen);
            var screen = phone.Do("tap " + Text("DeleteText"), Text("YesText"));
            Assert.Contains(Text("LoadPatientText"), screen);

            // The database file is opened directly. Both tables being empty shows that the
            // patient's STS test was deleted along with the patient.
            var db = new SQLiteConnection(Path.Combine(phone.Documents, "PowerFrailSQLite.db3"));
            Assert.Equal(0, db.Table<PatientClass>().Count());
            Assert.Equal(0, db.Table<TestClass>().Count());
        }
    }
}
