// Stand-in for Shiny.AccessState (package not served here): what a permission request got.
namespace Shiny;

public enum AccessState
{
    Available
}
