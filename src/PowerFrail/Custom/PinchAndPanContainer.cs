/*
 * Lets the user zoom the content between 1x and 4x with a pinch and drag it only while it is
 * zoomed in. Each pan is offset from the translation the content had when the pan began, and that
 * translation is kept in startX and startY.
 */
using System;
using Xamarin.Forms;

namespace PowerFrail.Custom
{
    /// <summary>
    /// Container that zooms its content with a pinch and moves it with a pan
    /// </summary>
    public class PinchAndPanContainer : ContentView
    {
        private double startX, startY;

        public PinchAndPanContainer()
        {
            PinchGestureRecognizer pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            PanGestureRecognizer pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
                return;

            // Each update multiplies by the pinch's step scale: scale 2 with a step of 1.5 gives
            // 3, and a step of 3 clamps at 4. A pinch that ends at scale 1 moves the content back
            // to its place.
            if (e.Status == GestureStatus.Running)
                Content.Scale = Math.Max(1, Math.Min(4, Content.Scale * e.Scale));
            else if (e.Status == GestureStatus.Completed && Content.Scale <= 1)
                Content.TranslationX = Content.TranslationY = 0;
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // At scale 1 pans are ignored, so content that is not zoomed cannot be moved.
            if (Content == null || Content.Scale <= 1)
                return;

            if (e.StatusType == GestureStatus.Started)
            {
                startX = Content.TranslationX;
                startY = Content.TranslationY;
            }
            else if (e.StatusType == GestureStatus.Running)
            {
                Content.TranslationX = startX + e.TotalX;
                Content.TranslationY = startY + e.TotalY;
            }
        }
    }
}
