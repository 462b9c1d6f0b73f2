/*
 * Attaches to a SearchBar, keeps it in ResultSearchBar, and sends both a search-button press and
 * loss of focus to one handler; detaching removes both subscriptions and clears the reference.
 */
using EvvoVan.Services;

namespace EvvoVan.Behaviors
{

	[ContentProperty("Text")]
	public class SearchBarBehavior : Behavior<SearchBar>
	{
		public SearchBar ResultSearchBar { get; private set; }
		protected override void OnAttachedTo(SearchBar bindable)
		{
			ResultSearchBar = bindable;
			ResultSearchBar.SearchButtonPressed += ResultSearchBar_TextChanged;
			ResultSearchBar.Unfocused += ResultSearchBar_TextChanged;
			base.OnAttachedTo(bindable);
		}

		protected override void OnDetachingFrom(SearchBar bindable)
		{
            // Both handlers must be removed before the reference is cleared, since removal goes
            // through ResultSearchBar.
            ResultSearchBar.SearchButtonPressed -= ResultSearchBar_TextChanged;
            ResultSearchBar.Unfocused -= ResultSearchBar_TextChanged;
            ResultSearchBar = null;
			base.OnDetachingFrom(bindable);
		}

		private void ResultSearchBar_TextChanged(object sender, EventArgs e)
		{

        }
	}
}
