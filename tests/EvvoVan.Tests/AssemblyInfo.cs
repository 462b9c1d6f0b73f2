// The app, its controls and the theme share Application.Current and the dispatcher: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
