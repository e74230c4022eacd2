/*
 * End-to-end tests of the FTS test, driven through Phone's shell commands. One test runs a whole
 * FTS from a new patient through balance, grip strength, walk and PASE to the saved result. One
 * checks that leaving the balance pages stops their stopwatch timers. One pushes the grip, BMI,
 * PASE and result pages directly with chosen values and checks the score brackets. Balance and
 * ToGripStrength are shared steps, and the assertions read the scores back from App.newTest, which
 * the pages fill in.
 */
using System;
using System.Linq;
using System.Reflection;
using PowerFrail.Tables;
using PowerFrail.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Text;
using Xunit;
using static PowerFrail.Tests.Phone;

namespace PowerFrail.Tests
{
    public class FtsTests
    {
        /// <summary>Times a balance position with the stopwatch, by its number and with no refresh between start and stop;
        /// its question popup is left open.</summary>
        static string Balance(Phone phone)
        {
            // Item gives the number of the first listed item that shows the start text. The first
            // tap starts the stopwatch, and the same item then reads TimeTakingText. The second
            // tap stops it, so after the 0.3 s wait the elapsed time must read 00.2 to 00.4, which
            // leaves some room for timing drift.
            int stopwatch = phone.Item(Text("TimeStartText").Trim());
            Assert.Contains("[" + stopwatch + "] " + Text("TimeTakingText").Trim(), phone.Do("tap " + stopwatch));
            phone.Wait(0.3);
            var screen = phone.Do("tap " + stopwatch);
            Assert.Matches(Text("TimeElapsedText") + @"00\.[2-4]", screen);
            return screen;
        }

        /// <summary>From the patient's details to the end of the balance, the three positions held.</summary>
        internal static void ToGripStrength(Phone phone)
        {
            // From the patient's details, this opens a new test, picks the long FTS and continues
            // to the first balance position.
            phone.Do("tap " + Text("NewTestText"), "tap " + Text("NewFTSLongText"), "tap " + Text("ContinueText"));
            // The positions come in this order, and each stop screen must name its position before
            // Continue moves on. After the third one the app is on the grip strength page, which
            // the caller checks through ManualForceDescriptionText.
            foreach (var position in new[] { "CheckFeetTogetherText", "CheckSemiTandemText", "CheckFullTandemText" })
            {
                Assert.Contains(Text(position), Balance(phone));
                phone.Do("tap " + Text("ContinueText"));
            }
        }

        [Fact]
        public void TheFtsTestRunsFromBmiToPaseAndIsSavedWithItsScore()
        {
            var phone = new Phone();
            // With the default height of 1.70 and a weight of 90, the BMI is 90 / 2.89 ≈ 31.1,
            // which the app scores as 3 (checked below). The three balance positions are each held
            // for only 0.3 s and score 0.
            phone.CreatePatient("Rosa", "Vidal", weight: "90");
            ToGripStrength(phone);
            Assert.Contains(Text("ManualForceDescriptionText"), phone.Screen);
            Assert.Equal(3, App.newTest.IMCValue);
            Assert.Equal(0, App.newTest.BalanceValue);

            // Tapping Next before a grip measure is entered raises AlertManualForceText. After OK,
            // the grip of 10 is typed and the walk test starts.
            phone.Do("tap " + Text("GoToTestText"), "tap " + Text("NextTestText"));
            Assert.Equal(Text("AlertManualForceText"), phone.Platform.PendingQuestion.Message);
            phone.Do("OK", "type 3 10", "tap " + Text("NextTestText"), "tap " + Text("TimeStartText").Trim());
            // The permission requests come one after another, so each pending Allow is answered
            // until a question without Allow (the choice of how to enter the walk) is reached.
            // Manual data of 3.2 then scores 2.
            while (phone.Platform.PendingQuestion.Options.Contains("Allow"))
                phone.Do("Allow");
            phone.Do(Text("ManualDataText"), "3.2");
            Assert.Equal(2, App.newTest.WalkValue);

            // "tap ?" opens the help for the first PASE question, "outside" closes it, and ">"
            // moves to the second page.
            phone.Do("tap " + Text("GoToTestText"), "pick 3 5", "pick 4 " + Text("HoursTwoText"), "tap ?");
            Assert.Contains(Text("PaseOneQuestionOneHelpText"), phone.Screen);
            phone.Do("outside", "tap >");
            Assert.Contains(Text("PaseTwoQuestionOneText"), phone.Screen);
            phone.Do("tap " + Text("YesText"), "tap " + Text("ContinueText"), "tap " + Text("YesText"), "type 5 10", "tap " + Text("ViewResultsText"));
            // The results alert shows the computed PASE figure, 80.8 for these answers. OK and
            // then Yes confirm it, and it scores Pase 6.
            Assert.Equal("80.8", phone.Platform.PendingQuestion.Message);
            phone.Do("OK", Text("YesText"));

            // The total 3 (BMI) + 0 (balance) + 2 (walk) + 6 (PASE) + 6 (grip) = 17 is shown, and
            // it falls in the not-fragile band with recommendation three.
            Assert.Equal(6, App.newTest.Pase);
            Assert.Equal(6, App.newTest.HandGripValue);
            var screen = phone.Screen;
            Assert.Contains("17", screen);
            Assert.Contains(Text("NoFragileText"), screen);
            Assert.Contains(Text("RecommendationThreeText"), screen);

            // Reopening the FTS from the patient's history shows the same recommendation, so the
            // result was stored with the test.
            screen = phone.Do("tap icono_persona", "tap FTS");
            Assert.Contains(Text("RecommendationThreeText"), screen);
        }

        [Fact]
        public void ABalancePageLeftStopsItsStopwatchTimer()
        {
            var phone = new Phone();
            phone.CreatePatient("Inés", "Rey");
            phone.Do("tap " + Text("NewTestText"), "tap " + Text("NewFTSLongText"), "tap " + Text("ContinueText"));
            Balance(phone);
            phone.Do("tap " + Text("ContinueText"));
            // Two balance pages are now on the stack and two timers run, one per page. Each back
            // arrow pops a page and its timer stops with it.
            Assert.Equal(2, Timers(phone));
            phone.Do("tap icono_flecha");
            Assert.Equal(1, Timers(phone));
            phone.Do("tap icono_flecha");
            Assert.Equal(0, Timers(phone));
        }

        /// <summary>
        /// Reads the private timers collection of FormsApplication by reflection. It breaks if that
        /// field is renamed or is no longer an ICollection.
        /// </summary>
        static int Timers(Phone phone) =>
            ((System.Collections.ICollection)typeof(FormsApplication).GetField("timers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(phone.Platform)).Count;

        [Fact]
        public void ScoresFollowGripBySexBmiBracketsPaseTotalAndTheFragileCutOff()
        {
            var phone = new Phone();
            phone.CreatePatient("Gema", "Sanz");
            // A fresh TestClass is set so that the pages write their scores into it.
            // App.actualpatient supplies the sex that chooses the grip brackets.
            App.newTest = new TestClass { Type = "FTS", TestDate = DateTime.Now, Weight = 70, Height = 1.70 };
            // Men score 0 from 29 and 1 just below it, with 10 at 2.8. Women score 0 from 22 and 1
            // at 21.9.
            foreach (var (sex, measure, score) in new[] { ("Hombre", "29", "0"), ("Hombre", "28.9", "1"), ("Hombre", "2.8", "10"), ("Mujer", "22", "0"), ("Mujer", "21.9", "1") })
            {
                App.actualpatient = new PatientClass { Sex = sex };
                phone.Show(new FuerzaManualTest());
                Assert.Contains(Text("ManualForceScoreText") + "\n" + score + "\n", phone.Do("type 3 " + measure));
            }
            // A grip value that is not a number leaves Next listed with [-] instead of an item
            // number, so it cannot be tapped.
            Assert.Contains("[-] " + Text("NextTestText"), phone.Do("type 3 x"));

            var bmi = new FTSTestInicio();
            // The pairs step one score for every 2 units away from 25 in either direction, capped
            // at 10. For example, 20.9 is 4.1 below and scores 2, 44.9 is 19.9 above and scores 9,
            // and 4.9 is 20.1 below and scores 10.
            foreach (var (weight, score) in new[] { (25.0, 0), (27.0, 1), (23.0, 1), (20.9, 2), (44.9, 9), (45.0, 10), (4.9, 10) })
            {
                bmi.SetValue(1, weight);
                Assert.Equal(score, App.newTest.IMCValue);
            }

            foreach (var (paseOne, score) in new[] { (194.1, 0.0), (194.0, 1.0), (19.4, 9.0), (19.3, 10.0) })
            {
                App.newTest.Id = 0;
                App.newTest.PaseOne = paseOne;
                phone.Show(new PaseTestWork());
                phone.Do("tap " + Text("ViewResultsText"), "OK", Text("YesText"));
                Assert.Equal(score, App.newTest.Pase);
            }

            // With IMCValue 10 and no other score set, the totals are 26, 25, 20 and 19.5. Only 26
            // is fragile, and recommendation three begins below 20.
            foreach (var (pase, text, recommendation) in new[] { (16.0, "FragileText", "RecommendationOneText"), (15.0, "NoFragileText", "RecommendationTwoText"),
                (10.0, "NoFragileText", "RecommendationTwoText"), (9.5, "NoFragileText", "RecommendationThreeText") })
            {
                var screen = phone.Show(new ResultadosFTS(new TestClass { Type = "FTS", IMCValue = 10, Pase = pase }));
                Assert.Contains(Text(text), screen);
                Assert.Contains(Text(recommendation), screen);
            }
        }
    }
}
