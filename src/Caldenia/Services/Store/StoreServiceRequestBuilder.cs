/*
 * Starts a store request by setting only its action code; callers add the remaining fields through
 * the inherited Add.
 */
using Caldenia.Services;


namespace Caldenia.Services.store {
    public class StoreServiceRequestBuilder : RequestBuilder
    {
        public StoreServiceRequestBuilder() {
        }

        public StoreServiceRequestBuilder Build(int action) {
            Add(Caldenia.Services.Store.Params.ACTION, action);
            return this;
        }
    }
}
