/*
 * Builds the results page in code, keeping value labels and indicator dots in fields.
 */
using System.Collections.Generic;
using PowerFrail.Dictionary;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Graphics;
using Xamarin.Forms;

namespace PowerFrail.Views
{
	public partial class ResultadosSTS : ContentPage
	{
		/// <summary>
		/// Row helpers style the caller's label and dot in place, then add them.
		/// </summary>
		private void InitializeComponent()
		{
			Color accentColor = Color.FromHex("#007A96");
			Color bannerColor = Color.FromHex("#007A95");
			Color separatorColor = Color.FromHex("#707070");
			Color gradientStartColor = Color.FromHex("#6EB300");

			SfLinearGradientBrush CreateGradient()
			{
				SfLinearGradientBrush brush = new SfLinearGradientBrush
				{
					StartPoint = new Point(0, 1),
					EndPoint = new Point(1, 1)
				};
				brush.GradientStops.Add(new SfGradientStop { Color = gradientStartColor, Offset = 0 });
				brush.GradientStops.Add(new SfGradientStop { Color = accentColor, Offset = 1 });
				return brush;
			}

			Grid CreateInfoRow(string title, Label valueLabel)
			{
				Grid row = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(20, 0, 20, 0),
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					}
				};

				Label titleLabel = new Label
				{
					TextColor = accentColor,
					FontSize = 16,
					Text = title,
					HorizontalOptions = LayoutOptions.Start
				};
				Grid.SetColumn(titleLabel, 0);
				row.Children.Add(titleLabel);

				valueLabel.TextColor = accentColor;
				valueLabel.FontSize = 16;
				valueLabel.HorizontalOptions = LayoutOptions.End;
				Grid.SetColumn(valueLabel, 2);
				row.Children.Add(valueLabel);

				return row;
			}

			Grid CreateIndicatorRow(string title, Label valueLabel, BoxView indicator)
			{
				Grid row = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(20, 0, 20, 0),
					ColumnSpacing = 10,
					RowSpacing = 0,
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = new GridLength(20) }
					},
					RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(20) },
						new RowDefinition { Height = GridLength.Auto }
					}
				};

				Label titleLabel = new Label
				{
					TextColor = accentColor,
					FontSize = 16,
					Text = title,
					HorizontalOptions = LayoutOptions.Start
				};
				Grid.SetColumn(titleLabel, 0);
				Grid.SetRow(titleLabel, 0);
				Grid.SetRowSpan(titleLabel, 2);
				row.Children.Add(titleLabel);

				valueLabel.TextColor = accentColor;
				valueLabel.FontSize = 16;
				valueLabel.HorizontalOptions = LayoutOptions.End;
				Grid.SetColumn(valueLabel, 1);
				Grid.SetRow(valueLabel, 0);
				Grid.SetRowSpan(valueLabel, 2);
				row.Children.Add(valueLabel);

				BoxView indicatorBorder = new BoxView
				{
					CornerRadius = new CornerRadius(10),
					HeightRequest = 20,
					WidthRequest = 20,
					BackgroundColor = Color.Black
				};
				Grid.SetColumn(indicatorBorder, 2);
				Grid.SetRow(indicatorBorder, 0);
				row.Children.Add(indicatorBorder);

				indicator.Margin = new Thickness(1);
				indicator.CornerRadius = new CornerRadius(9);
				indicator.HeightRequest = 18;
				indicator.WidthRequest = 18;
				indicator.BackgroundColor = Color.White;
				Grid.SetColumn(indicator, 2);
				Grid.SetRow(indicator, 0);
				row.Children.Add(indicator);

				return row;
			}

			OnPlatform<GridLength> footerRowHeight = new OnPlatform<GridLength>();
			footerRowHeight.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = "50" });
			footerRowHeight.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = "10" });

			Grid root = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0,
				BackgroundColor = Color.White,
				Padding = new Thickness(0, 30, 0, 0),
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(50) },
					new RowDefinition { Height = new GridLength(1) },
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = new GridLength(50) },
					new RowDefinition { Height = footerRowHeight }
				}
			};

			Grid header = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(50) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(50) }
				}
			};
			Grid.SetRow(header, 0);

			ImageButton patientButton = new ImageButton
			{
				Source = "icono_persona",
				BackgroundColor = Color.Transparent,
				Margin = new Thickness(10)
			};
			patientButton.Clicked += PatientAction;
			Grid.SetColumn(patientButton, 0);
			header.Children.Add(patientButton);

			testLabel = new Label
			{
				TextColor = accentColor,
				FontSize = 20,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center
			};
			Grid.SetColumn(testLabel, 1);
			header.Children.Add(testLabel);

			ImageButton homeButton = new ImageButton
			{
				Source = "icono_home",
				BackgroundColor = Color.Transparent,
				Margin = new Thickness(10)
			};
			homeButton.Clicked += HomeAction;
			Grid.SetColumn(homeButton, 2);
			header.Children.Add(homeButton);

			root.Children.Add(header);

			BoxView headerSeparator = new BoxView { BackgroundColor = separatorColor };
			Grid.SetRow(headerSeparator, 1);
			root.Children.Add(headerSeparator);

			ScrollView scrollView = new ScrollView { Padding = new Thickness(0, 15, 0, 15) };
			Grid.SetRow(scrollView, 2);

			StackLayout stackLayout = new StackLayout { Spacing = 15 };

			patientLabel = new Label();
			stackLayout.Children.Add(CreateInfoRow(AppResources.PatientText, patientLabel));

			sexLabel = new Label();
			stackLayout.Children.Add(CreateInfoRow(AppResources.SexPatientText, sexLabel));

			ageLabel = new Label();
			stackLayout.Children.Add(CreateInfoRow(AppResources.AgePatientText, ageLabel));

			repetitionsLabel = new Label();
			stackLayout.Children.Add(CreateInfoRow(AppResources.RepetitionNumberText, repetitionsLabel));

			timeLabel = new Label();
			stackLayout.Children.Add(CreateInfoRow(AppResources.TestDurationText, timeLabel));

			Grid resultsBanner = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(50) },
					new RowDefinition { Height = new GridLength(30) },
					new RowDefinition { Height = new GridLength(25) }
				}
			};

			Grid resultsTitleGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
				ColumnSpacing = 0,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};

			Label resultsTitle = new Label
			{
				TextColor = Color.White,
				FontSize = 24,
				Text = AppResources.UResultsText,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(resultsTitle, 1);
			resultsTitleGrid.Children.Add(resultsTitle);

			Button infoButton = new Button
			{
				Padding = new Thickness(0, 0, 0, 5),
				Text = "\uf05a",
				FontSize = 24,
				FontFamily = "FontAwesome",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				BackgroundColor = Color.Transparent,
				TextColor = Color.White,
				WidthRequest = 30
			};
			infoButton.Clicked += OpenInfo;
			Grid.SetColumn(infoButton, 2);
			resultsTitleGrid.Children.Add(infoButton);

			Frame resultsFrame = new Frame
			{
				Padding = new Thickness(15),
				CornerRadius = 25f,
				BackgroundColor = bannerColor,
				BorderColor = bannerColor,
				HasShadow = false,
				Content = resultsTitleGrid
			};
			Grid.SetRow(resultsFrame, 0);
			Grid.SetRowSpan(resultsFrame, 2);
			resultsBanner.Children.Add(resultsFrame);

			BoxView bannerBand = new BoxView { BackgroundColor = bannerColor };
			Grid.SetRow(bannerBand, 1);
			resultsBanner.Children.Add(bannerBand);

			Grid starGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(50) },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};
			Grid.SetRow(starGrid, 1);
			Grid.SetRowSpan(starGrid, 2);

			Image starImage = new Image { Source = "estrella" };
			Grid.SetColumn(starImage, 1);
			starGrid.Children.Add(starImage);
			resultsBanner.Children.Add(starGrid);

			stackLayout.Children.Add(resultsBanner);

			pmrLabel = new Label();
			pmrFrame = new BoxView();
			stackLayout.Children.Add(CreateIndicatorRow(AppResources.PMRText, pmrLabel, pmrFrame));

			pmaLabel = new Label();
			pmaFrame = new BoxView();
			stackLayout.Children.Add(CreateIndicatorRow(AppResources.PMAText, pmaLabel, pmaFrame));

			imcLabel = new Label();
			imcFrame = new BoxView();
			stackLayout.Children.Add(CreateIndicatorRow(AppResources.IMCText, imcLabel, imcFrame));

			pmeLabel = new Label();
			pmeFrame = new BoxView();
			pmeGrid = CreateIndicatorRow(AppResources.PMEText, pmeLabel, pmeFrame);
			stackLayout.Children.Add(pmeGrid);

			mmrLabel = new Label();
			mmrFrame = new BoxView();
			mmrGrid = CreateIndicatorRow(AppResources.MMRText, mmrLabel, mmrFrame);
			stackLayout.Children.Add(mmrGrid);

			Grid recommendationsHeader = new Grid
			{
				Margin = new Thickness(20, 0, 0, 0),
				HorizontalOptions = LayoutOptions.Start,
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = new GridLength(1) }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};

			Label recommendationsTitle = new Label
			{
				TextColor = Color.Black,
				Text = AppResources.RecommendationsText,
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			};
			Grid.SetRow(recommendationsTitle, 0);
			Grid.SetColumn(recommendationsTitle, 0);
			recommendationsHeader.Children.Add(recommendationsTitle);

			BoxView recommendationsUnderline = new BoxView { BackgroundColor = Color.Black };
			Grid.SetRow(recommendationsUnderline, 1);
			Grid.SetColumn(recommendationsUnderline, 0);
			recommendationsHeader.Children.Add(recommendationsUnderline);

			stackLayout.Children.Add(recommendationsHeader);

			Grid recommendationsGrid = new Grid { Margin = new Thickness(35, 0, 20, 0) };

			recommendationsLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = accentColor,
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Start,
				Text = "Prueba"
			};
			recommendationsGrid.Children.Add(recommendationsLabel);

			stackLayout.Children.Add(recommendationsGrid);

			scrollView.Content = stackLayout;
			root.Children.Add(scrollView);

			Grid buttonsGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(20, 0, 20, 10),
				ColumnSpacing = 20,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				}
			};
			Grid.SetRow(buttonsGrid, 3);

			percentileBtn = new SfButton
			{
				HeightRequest = 40,
				CornerRadius = new Thickness(18),
				Text = AppResources.PercentileText,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasShadow = true,
				BackgroundGradient = CreateGradient()
			};
			percentileBtn.Clicked += PercentilAction;
			Grid.SetColumn(percentileBtn, 0);
			buttonsGrid.Children.Add(percentileBtn);

			algorithmBtn = new SfButton
			{
				HeightRequest = 40,
				CornerRadius = new Thickness(18),
				Text = AppResources.AlgorithmText,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasShadow = true,
				BackgroundGradient = CreateGradient()
			};
			algorithmBtn.Clicked += RecomendacionAction;
			Grid.SetColumn(algorithmBtn, 1);
			buttonsGrid.Children.Add(algorithmBtn);

			root.Children.Add(buttonsGrid);

			SfGradientView footerGradient = new SfGradientView { BackgroundBrush = CreateGradient() };
			Grid.SetRow(footerGradient, 4);

			BoxView footerBox = new BoxView();
			Grid.SetRow(footerBox, 4);

			View footer = new OnPlatform<View>
			{
				Android = footerGradient,
				iOS = footerBox
			};
			root.Children.Add(footer);

			Content = root;
		}
	}
}
