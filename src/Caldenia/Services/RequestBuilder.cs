/*
 * Collects request fields into a dictionary, which HttpProtocol posts as one JSON object. Add
 * returns the builder for chaining, and a repeated key keeps only the last value.
 */
using System.Collections.Generic;

namespace Caldenia.Services {
    public interface IRequest {
        IRequest Add(string key, object value);

        Dictionary<string,object> Fields { get; }
    }

    public class RequestBuilder : IRequest
    {
        public Dictionary<string,object> Fields { get; } = new Dictionary<string,object>();

        public IRequest Add(string key, object value) {
            Fields[key] = value;
            return this;
        }
    }
}
