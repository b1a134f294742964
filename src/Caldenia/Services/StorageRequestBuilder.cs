/*
 * Assembles document-store requests by chaining overloads: each Build calls the next shorter one,
 * then adds its own field. A call with collection and query therefore yields action, db_name,
 * collection_name, query and, if set, projection, in that order.
 */
using Newtonsoft.Json.Linq;
using Caldenia.Services;

namespace Caldenia.Services {
    public class StorageRequestBuilder : RequestBuilder
    {
        public StorageRequestBuilder() {
        }

        public StorageRequestBuilder Build(int action, string database) {
            Add("action", action);
            this.Add("db_name", database);
            return this;
        }

        public StorageRequestBuilder Build(int action, string database, string collection) {
            Build(action, database);
            this.Add("collection_name", collection);
            return this;
        }

        public StorageRequestBuilder Build(int action, string database, string collection, Query query) {
            Build(action, database, collection);
            this.Add("query", query.CriteriaValue());
            // Without a projection the key is left out entirely rather than sent empty.
            if (query.Projection != null)
            {
                this.Add("projection", FGJson.ToJsonArray(query.ProjectionValue()));
            }
            return this;
        }

        public StorageRequestBuilder Build(int action, string database, string collection, object document) {
            Build(action, database, collection);
            this.Add("document", document);
            return this;
        }

        /// <summary>
        /// Adds the token after the action, name and document fields.
        /// </summary>
        public StorageRequestBuilder Build(int action, string token, string database, string collection, object document) {
            Build(action, database, collection, document);
            this.Add("token", token);
            return this;
        }
    }
}
