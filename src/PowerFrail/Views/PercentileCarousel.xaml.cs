/*
 * Shows a modal page with an image carousel. Each name in the given list becomes one item, with
 * ".jpg" appended and a "position/total" label, and the items are bound to the carousel. The close
 * handler dismisses the page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PowerFrail.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PercentileCarousel : ContentPage
    {
        int count = 0;
        public PercentileCarousel(List<string> imagenes)
        {
            InitializeComponent();

            int total = imagenes.Count;

            List<CarouselItem> items = new List<CarouselItem>();

            foreach (var item in imagenes)
            {
                // The count goes up before the label is built, so three names are labelled "1/3",
                // "2/3" and "3/3".
                count++;
                items.Add(new CarouselItem()
                {
                    Image = item + ".jpg",
                    Counter = count.ToString() + "/" + total.ToString()
                });
            }

            carousel.ItemsSource = items;
           

        }

        async void CloseThis(object sender, EventArgs e)
        {
            // Removes the top page from the modal stack.
            await Navigation.PopModalAsync();
        }
    }

    public class CarouselItem
    {
        public string Image { get; set; }
        public string Counter { get; set; }
    }
}
