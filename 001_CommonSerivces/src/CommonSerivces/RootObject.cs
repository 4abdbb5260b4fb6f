/*
 * Generic API envelope holding a success flag, typed data and a Message.
 */
namespace CommonSerivces
{
    public class RootObject<T>
    {
        public bool success { get; set; }
        public T data { get; set; }
        public string Message { get; set; }
    }
}
