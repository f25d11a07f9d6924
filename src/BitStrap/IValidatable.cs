/*
 * Declares a single Validate contract for types that can check themselves.
 */
namespace BitStrap
{
    public interface IValidatable
    {
        void Validate ();
    }
}
