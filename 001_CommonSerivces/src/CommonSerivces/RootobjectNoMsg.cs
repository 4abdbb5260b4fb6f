/*
 * Envelope like RootObject, except that JsonIgnore keeps Message out of JSON reads and writes.
 */
using Newtonsoft.Json;

namespace CommonSerivces
{
    public class RootobjectNoMsg<T>
    {
        public bool success { get; set; }
        public T data { get; set; }
        [JsonIgnore]
        public string Message { get; set; }
    }
}
