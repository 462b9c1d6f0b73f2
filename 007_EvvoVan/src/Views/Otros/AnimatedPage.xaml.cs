using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace EvvoVan.Views.Otros;

public partial class AnimatedPage : ContentPage
{
	public AnimatedPage()
	{
		InitializeComponent();

		// AnimatedContainer is declared on the AnimatedPage XAML Content

		// Animate the opacity - do not await the end of the animation
		AnimatedContainer.FadeTo(1, 100);

		// Assign the Page View to AnimatedContainer
		AnimatedContainer.Content = this.Content;
	}

    public async Task AnimatedGoTo(string route, bool animation, IDictionary<string, object> routeParameters = null)
	{
		// The fade back to zero opacity finishes before navigation starts, so the page is hidden
		// when Shell switches.
		await AnimatedContainer.FadeTo(0, 100);
		await Shell.Current.GoToAsync(new ShellNavigationState(route), animation, routeParameters);
	}
}
