/*
 * Drives the sit-to-stand test through a simulated phone: a test types values, taps controls by
 * their text, then reads back the rendered screen, the pending alert or the shared App.newTest
 * record. One test covers manual entry, its validation and the power figures. Another walks the
 * links on the results page. The cut-off test builds ResultsSTS pages straight from a TestClass
 * and reads their private controls through Field. App.newTest and App.actualpatient are static, so
 * each test sets them up itself.
 */
using System;
using System.Reflection;
using PowerFrail.Tables;
using PowerFrail.Views;
using Xamarin.Forms;
using Xunit;
using static PowerFrail.Tests.Phone;

namespace PowerFrail.Tests
{
    public class StsTests
    {
        [Fact]
        public void ManualDataAreCheckedThenSavedWithTheDxaAndShownAsPower()
        {
            var phone = new Phone();
            phone.CreatePatient("Luis", "Mora", "Hombre");
            phone.StartSts("ManualDataText");
            // Only entry 3, the repetitions, is filled, so the missing time is reported first.
            phone.Do("type 3 5", "tap " + Text("ContinueText"));
            Assert.Equal(Text("AlertTimeText"), phone.Platform.PendingQuestion.Message);
            // Zero and a non-numeric time are each refused with the same alert; OK dismisses it
            // before the next value is typed.
            foreach (var time in new[] { "0", "x" })
            {
                phone.Do("OK", "type 4 " + time, "tap " + Text("ContinueText"));
                Assert.Equal(Text("AlertTimeText"), phone.Platform.PendingQuestion.Message);
            }
            // With a valid time, 5.5 repetitions is refused, so the count must be a whole number.
            phone.Do("OK", "type 3 5.5", "type 4 10", "tap " + Text("ContinueText"));
            Assert.Equal(Text("AlertRepetitionsText"), phone.Platform.PendingQuestion.Message);

            // Yes adds a DXA value of 20, and 20 / 1.70² = 20 / 2.89 ≈ 6.92 kg/m².
            var screen = phone.Do("OK", "type 3 5", "tap " + Text("ContinueText"), "tap " + Text("YesText"), "type 5 20");
            Assert.Contains("6.92 kg/m²", screen);
            screen = phone.Do("tap OK");
            // Five repetitions in 10 s give 35.32 / 10 ≈ 3.53 W/kg, and 247.21 W over the 20 of
            // DXA gives 12.36 W/kg.
            Assert.Contains("247.21 W", screen);
            Assert.Contains("3.53 W/kg", screen);
            Assert.Contains("12.36 W/kg", screen);
            Assert.Contains(Text("STSRecommendationOneText"), screen);
            Assert.Equal(20, App.newTest.Dxa);

            // The patient's STS entry shows the same figures, so the result was saved and not only
            // displayed.
            screen = phone.Do("tap icono_persona", "tap STS");
            Assert.Contains("247.21 W", screen);
            Assert.Contains("12.36 W/kg", screen);
        }

        [Fact]
        public void TheResultsPageOpensItsInfoChartsAndAlgorithmAndLeadsToThePatientAndHome()
        {
            var phone = new Phone();
            phone.CreatePatient("Eva", "Gil");
            phone.StartSts("ManualDataText");
            phone.Do("type 3 5", "type 4 10", "tap " + Text("ContinueText"), "tap OK");

            Assert.Contains("(popup)", phone.Do("tap (i)"));
            phone.Do("outside");
            // The percentile chart follows the patient's sex, here the women's image.
            Assert.Contains("percentil_pmr_mujeres.jpg", phone.Do("tap Percentiles"));
            Assert.Contains("Eva Gil", phone.Do("tap X"));
            Assert.Contains("algoritmo.png", phone.Do("tap " + Text("AlgorithmText")));
            phone.Do("tap X");
            Assert.Contains(Text("PatientDetailsText"), phone.Do("tap icono_persona"));
            Assert.Contains(Text("CreatePatientText"), phone.Do("tap icono_home"));
        }

        [Fact]
        public void TheOldStartPageKeepsTheHeightInMetres()
        {
            var phone = new Phone();
            App.newTest = new TestClass { Type = "STS", Weight = 70, Height = 1.70 };
            phone.Show(new STSTestInicio_old());
            phone.Do("tap Test por tiempo");
            // Tapping the timed-test option leaves the height at 1.70.
            Assert.Equal(1.70, App.newTest.Height);
        }

        [Fact]
        public void PowerAndMuscleMassCutOffsDependOnSex()
        {
            new Phone();
            Color red = Color.FromHex("#F07960"), green = Color.FromHex("#70AA41");
            // 1.70 m, chair 45 cm, 5 repetitions: PMR = 35.32 / time W/kg, MMR = Dxa / 2.89 kg/m², IMC = weight / 2.89 kg/m²
            var cases = new[]
            {
                new { Sex = "Hombre", Time = 14.0, Dxa = 20.3, Weight = 70, Pmr = red, Mmr = green, Imc = green, Text = "STSRecommendationThreeText" },
                new { Sex = "Hombre", Time = 14.0, Dxa = 20.2, Weight = 70, Pmr = red, Mmr = red, Imc = green, Text = "STSRecommendationFourText" },
                new { Sex = "Hombre", Time = 14.0, Dxa = 0.0, Weight = 53, Pmr = red, Mmr = red, Imc = red, Text = "STSRecommendationTwoText" },
                new { Sex = "Hombre", Time = 14.0, Dxa = 0.0, Weight = 87, Pmr = red, Mmr = red, Imc = red, Text = "STSRecommendationTwoText" },
                new { Sex = "Hombre", Time = 14.0, Dxa = 0.0, Weight = 86, Pmr = red, Mmr = red, Imc = green, Text = "STSRecommendationTwoText" },
                new { Sex = "Hombre", Time = 13.9, Dxa = 0.0, Weight = 70, Pmr = green, Mmr = red, Imc = green, Text = "STSRecommendationOneText" },
                new { Sex = "Mujer", Time = 13.9, Dxa = 15.8, Weight = 70, Pmr = green, Mmr = red, Imc = green, Text = "STSRecommendationOneText" },
                new { Sex = "Mujer", Time = 17.6, Dxa = 16.0, Weight = 70, Pmr = red, Mmr = green, Imc = green, Text = "STSRecommendationThreeText" },
                new { Sex = "Mujer", Time = 17.5, Dxa = 0.0, Weight = 70, Pmr = green, Mmr = red, Imc = green, Text = "STSRecommendationOneText" },
            };
            // Each pair straddles a cut-off. For men the PMR is 35.32 / 14.0 ≈ 2.52 (red) against
            // 35.32 / 13.9 ≈ 2.54 (green), and for women 35.32 / 17.6 ≈ 2.01 against 35.32 / 17.5
            // ≈ 2.02. The MMR for men is 20.3 / 2.89 ≈ 7.02 against 20.2 / 2.89 ≈ 6.99, and for
            // women 16.0 / 2.89 ≈ 5.54 against 15.8 / 2.89 ≈ 5.47. The IMC is 18.3 and 30.1 (red)
            // against 29.8 (green).
            foreach (var c in cases)
            {
                // The page takes the sex only from App.actualpatient, so the patient is replaced
                // before each page is built.
                App.actualpatient = new PatientClass { Name = "P", Sex = c.Sex, BirthDate = new DateTime(1950, 1, 1) };
                var page = new ResultadosSTS(new TestClass { Type = "STS", TestDate = DateTime.Now, Weight = c.Weight, Height = 1.70, ChairHeight = 45,
                    ChairRepetitions = 5, ChairTime = c.Time, Dxa = c.Dxa });
                // A green PMR gives recommendation One. With a red PMR it is Three for a green
                // MMR, Four for a red MMR, and Two when there is no DXA, whatever the IMC.
                Assert.Equal(Text(c.Text), Field<Label>(page, "recommendationsLabel").Text);
                Assert.Equal(c.Pmr, Field<BoxView>(page, "pmrFrame").BackgroundColor);
                Assert.Equal(c.Imc, Field<BoxView>(page, "imcFrame").BackgroundColor);
                // With Dxa 0 the MMR grid is hidden, so its colour is checked only when a value
                // was given.
                Assert.Equal(c.Dxa > 0, Field<Grid>(page, "mmrGrid").IsVisible);
                if (c.Dxa > 0)
                    Assert.Equal(c.Mmr, Field<BoxView>(page, "mmrFrame").BackgroundColor);
            }
        }

        /// <summary>
        /// GetField returns null for a wrong name, so the call then throws NullReferenceException.
        /// </summary>
        static T Field<T>(object page, string name) =>
            (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
    }
}
