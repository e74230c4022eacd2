/*
 * Exercises the video paths of the sit-to-stand and gait-speed tests, using either a generated
 * gallery clip or a short camera recording. Each test marks a start and an end point in the
 * player, and the screen shows the time between them. After a repeated try, App.newTest holds the
 * shorter of the two times.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms.Platform.Text;
using Xunit;
using static PowerFrail.Tests.Phone;

namespace PowerFrail.Tests
{
    public class VideoTests
    {
        /// <summary>A five-second phone video in the gallery.</summary>
        static string GalleryVideo()
        {
            // A fresh GUID name in a shared temp folder keeps clips from separate calls from
            // overwriting each other.
            var path = Path.Combine(Path.GetTempPath(), "powerfrail-tests", Guid.NewGuid().ToString("N") + ".mp4");
            Camera.WriteMovie(path, TimeSpan.FromSeconds(5));
            return path;
        }

        /// <summary>Records about half a second with the camera and goes on to VideoTest.</summary>
        static string Record(Phone phone)
        {
            phone.Do("tap record_btn");
            // Half a second of real time gives the recording some length before it is stopped.
            phone.Wait(0.5);
            return phone.Do("tap stop_btn", "tap " + Text("ContinueText"));
        }

        [Fact]
        public void AnStsGalleryVideoIsMarkedAndTheBetterOfTwoTriesIsKept()
        {
            var phone = new Phone();
            var video = GalleryVideo();
            phone.CreatePatient("Inés", "Mar");
            phone.StartSts("GalleryVideoText");
            Assert.Contains("00:05.000", phone.Do(video));
            // Marks at 1.5 s and 4 s give 4 − 1.5 = 2.50 s.
            Assert.Contains("2.50 s", phone.Mark(1.5, 4));
            phone.Do("tap " + Text("ResultsText"), "tap " + Text("ContinueText"), Text("RepeatTestText"));
            Assert.Contains(Text("StartTestText"), phone.Screen);

            phone.Do("tap " + Text("StartTestText"), Text("GalleryVideoText"), video);
            // Equal marks give a zero time, which Results refuses with an alert; Restart and the
            // answer "1" lead back to marking.
            phone.Mark(2, 2);
            phone.Do("tap " + Text("ResultsText"));
            Assert.Equal(Text("ZeroTimeText"), phone.Platform.PendingQuestion.Message);
            phone.Do("OK", "tap " + Text("RestartText"), "1");
            phone.Mark(1, 3);
            var screen = phone.Do("tap " + Text("ResultsText"), "tap " + Text("ContinueText"), "tap OK");
            // The second try of 3 − 1 = 2 s replaces the first try's 2.50 s.
            Assert.Equal(2, App.newTest.ChairTime);
            Assert.Contains("1236.06 W", screen);
        }

        [Fact]
        public void AnStsCameraVideoIsRecordedMarkedAndGivesResults()
        {
            var phone = new Phone();
            phone.CreatePatient("Olga", "Paz");
            phone.StartSts("RecordVideoText");
            Assert.Contains("00:00.000", Record(phone));
            Assert.EndsWith(".mp4", App.newTest.Video);
            phone.Mark(0, 0.3);
            var screen = phone.Do("tap " + Text("ResultsText"), "tap " + Text("ContinueText"), Text("ViewResultsText"), "tap OK");
            // The marked time is a double, so it is compared to three decimals.
            Assert.Equal(0.3, App.newTest.ChairTime, 3);
            Assert.Contains(Text("STSRecommendationOneText"), screen);
        }

        [Fact]
        public void GaitSpeedFromTheGalleryThenTheCameraKeepsTheShorterTime()
        {
            var phone = new Phone();
            phone.CreatePatient("Sara", "Rey");
            FtsTests.ToGripStrength(phone);
            phone.Do("tap " + Text("GoToTestText"), "type 3 30", "tap " + Text("NextTestText"), "tap " + Text("TimeStartText").Trim());
            // Answers each permission prompt that offers Allow, however many appear.
            while (phone.Platform.PendingQuestion.Options.Contains("Allow"))
                phone.Do("Allow");
            phone.Do(Text("GalleryVideoText"), GalleryVideo());
            phone.Mark(0.5, 3.5);
            phone.Do("tap " + Text("NextText"), Text("RepeatTestText"));
            // The gallery try of 3.5 − 0.5 = 3 s is kept as OldWalkTime once the test is repeated.
            Assert.Equal(3, App.newTest.OldWalkTime);

            phone.Do("tap " + Text("TimeStartText").Trim(), Text("RecordVideoText"));
            Record(phone);
            phone.Mark(0, 0.3);
            var screen = phone.Do("tap " + Text("NextText"));
            // The camera try of 0.3 s is shorter than the earlier 3 s, so it becomes WalkTime.
            Assert.Equal(0.3, App.newTest.WalkTime, 3);
            Assert.Equal(0, App.newTest.WalkValue);
            Assert.Contains(Text("PASEDescriptionText"), screen);
        }
    }
}
