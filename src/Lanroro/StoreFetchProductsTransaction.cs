/*
 * Holds two static callbacks, shared by all callers, for a start and an end.
 */
namespace Lanroro
{
    public class StoreFetchProductsTransaction
    {
        public static System.Action onStart;
        public static System.Action onEnd;
    }
}
