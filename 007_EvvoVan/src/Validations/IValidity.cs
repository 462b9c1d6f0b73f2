/*
 * Declares a single read-write IsValid flag for objects that report their validation state.
 */
namespace EvvoVan.Validations
{
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
