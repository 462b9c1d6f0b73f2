/*
 * Spins an image once while the loading page is visible and stops the spin when the page goes
 * away.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using System;


namespace EvvoVan.Views.Otros;

public partial class LoadingPage : ContentPage
{
	public LoadingPage()
	{
		InitializeComponent();

	}


	protected override async void OnAppearing()
	{

		try
		{
			base.OnAppearing();

			// One full turn over 7000 milliseconds, run once, not looped.
			await image.RotateTo(360, 7000);
			
		}
		catch (Exception)
		{
		}
	}

	protected override void OnDisappearing()
	{
		try
		{
			base.OnDisappearing();
			// Halts a rotation still running when the page leaves.
			image.CancelAnimations();
			
		}
		catch (Exception)
		{
		}
	}
}
