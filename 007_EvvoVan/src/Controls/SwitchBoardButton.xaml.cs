namespace EvvoVan.Controls;

public partial class SwitchBoardButton : ContentView
{
	public SwitchBoardButton()
	{
		InitializeComponent();
		// Must follow InitializeComponent, since Label2 reads the named label. Assigning Label2
		// later updates the caption's visibility in its setter.
		if (Label2 == null)
		{
			SwitchboardLabel2.IsVisible = false;
		}
    }

    public ImageSource Icon
	{
		get => SwitchboardIcon.Source;
		set { SwitchboardIcon.Source = value; ; }
    }
		public string Label1
	{
		get => SwitchboardLabel1.Text;
		set => SwitchboardLabel1.Text = value;
	}
	public string Label2
	{
		get => SwitchboardLabel2.Text;
		set { SwitchboardLabel2.Text = value; SwitchboardLabel2.IsVisible = value != null; }
	}
}
