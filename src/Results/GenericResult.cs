/*
 * Wraps one value of any type in a settable property.
 */
namespace SELMELIN.API.Results
{
    public class GenericResult<T>
    {
        public GenericResult(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
