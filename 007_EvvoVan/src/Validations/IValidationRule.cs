/*
 * Declares a generic rule: Check tests a value of type T, and ValidationMessage holds the rule's
 * settable message text.
 */
namespace EvvoVan.Validations
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
