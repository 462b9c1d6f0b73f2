/*
 * Lists return key actions: go, next, done, send and search.
 */
namespace EvvoVan.Controls.SMS
{
    public enum ReturnType
    {
        Go,
        Next,
        Done,
        Send,
        Search,
    }
}
