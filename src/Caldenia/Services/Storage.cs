/*
 * Client for a remote document store. Each public operation builds a request with a numeric action
 * code, the database and collection names and any extra fields, then hands it to AuthorizeAndSend.
 * That method either reuses a cached session token, or first runs Authorize with the API key and
 * secret and stores the returned token. It then attaches the token as "token" and sends through
 * the IProtocol, and results come back only through callbacks. The token is the only state shared
 * between calls. Send clears it whenever a reply carries error code AUTH002, so the following call
 * authorizes again.
 */
using System;
using Caldenia.Services;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Caldenia.Services {
    public class Storage {
        
        /// <summary>
        /// Key and secret go out only in the Authorize request; data requests carry the token
        /// instead.
        /// </summary>
        private string apiKey;
        private string apiSecret;
        private IProtocol protocol;
        /// <summary>
        /// Cached session token; empty means no session yet, which makes the next AuthorizeAndSend
        /// call authorize first.
        /// </summary>
        private string token = string.Empty;

        public Storage(string apiKey, string apiSecret, IProtocol protocol) {
            this.apiKey = apiKey;
            this.apiSecret = apiSecret;
            this.protocol = protocol;
        }

        /// <summary>
        /// The document is first converted with FGJson.ToJson to a string; the four-argument Build
        /// overload taking an object then stores that string under "document".
        /// </summary>
        public void InsertDocument(string database, string collection, object document, Action<InsertDocumentResponse> callback) {
            string value = FGJson.ToJson(document);
            var request = new StorageRequestBuilder()
                                        .Build(2, database, collection, value);
            AuthorizeAndSend<InsertDocumentResponse>(request, callback);
        }

        /// <summary>
        /// The whole list becomes one JSON array string under "documents" rather than separate
        /// entries.
        /// </summary>
        public void InsertDocuments(string database, string collection, List<object> documents, Action<InsertDocumentsResponse> callback) {
            string value = FGJson.ToJsonArray(documents);
            var request = new StorageRequestBuilder()
                                        .Build(3, database, collection)
                                        .Add("documents", value);
            AuthorizeAndSend<InsertDocumentsResponse>(request, callback);
        }

        /// <summary>
        /// Only the database name is sent; no collection field is added.
        /// </summary>
        public void FindCollections(string database, Action<FindCollectionsResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(4, database);
            AuthorizeAndSend<FindCollectionsResponse>(request, callback);
        }

        /// <summary>
        /// Identifies the single document by the string sent as "document_id".
        /// </summary>
        public void FindDocument(string database, string collection, string id, Action<FindDocumentResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(5, database, collection)
                                        .Add("document_id", id);
            AuthorizeAndSend<FindDocumentResponse>(request, callback);
        }

        public void FindDocuments(string database, string collection, Action<FindDocumentsResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(6, database, collection);
            AuthorizeAndSend<FindDocumentsResponse>(request, callback);
        }

        /// <summary>
        /// Offset is added before limit; both are passed through as given, with no range check
        /// here.
        /// </summary>
        public void FindDocuments(string database, string collection, int limit, int offset, Action<FindDocumentsResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(7, database, collection)
                                        .Add("offset", offset)
                                        .Add("limit", limit);
            AuthorizeAndSend<FindDocumentsResponse>(request, callback);
        }

        /// <summary>
        /// Matches documents by one field: key and value are both sent as plain strings.
        /// </summary>
        public void FindDocuments(string database, string collection, string key, string value, Action<FindDocumentsResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(8, database, collection)
                                        .Add("key", key)
                                        .Add("value", value);
            AuthorizeAndSend<FindDocumentsResponse>(request, callback);
        }

        /// <summary>
        /// The Query supplies "query" and, only when its Projection is set, "projection"; its
        /// Criteria must not be null.
        /// </summary>
        public void FindDocuments(string database, string collection, Query query, Action<FindDocumentsResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(9, database, collection, query);
            AuthorizeAndSend<FindDocumentsResponse>(request, callback);
        }

        public void FindDocuments(string database, string collection, Query query, int limit, int offset, Action<FindDocumentsResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(10, database, collection, query)
                                        .Add("offset", offset)
                                        .Add("limit", limit);
            AuthorizeAndSend<FindDocumentsResponse>(request, callback);
        }

        /// <summary>
        /// The serialized object goes under "document", added after the collection fields.
        /// </summary>
        public void UpsertDocument(string database, string collection, object document, Action<UpsertDocumentResponse> callback) {
            string value = FGJson.ToJson(document);
            var request = new StorageRequestBuilder()
                                        .Build(14, database, collection)
                                        .Add("document", value);
            AuthorizeAndSend<UpsertDocumentResponse>(request, callback);
        }

        /// <summary>
        /// The serialized object is sent as "document_or_fields" together with the target's
        /// "document_id".
        /// </summary>
        public void UpdateDocument(string database, string collection, string id, object document, Action<ServiceResponse> callback) {
            string value = FGJson.ToJson(document);
            var request = new StorageRequestBuilder()
                                        .Build(11, database, collection)
                                        .Add("document_id", id)
                                        .Add("document_or_fields", value);
            AuthorizeAndSend<ServiceResponse>(request, callback);
        }

        /// <summary>
        /// The parameter value already names the match value, so the serialized update body is held
        /// in _value.
        /// </summary>
        public void UpdateDocuments(string database, string collection, string key, string value, object documentOrFields, Action<ServiceResponse> callback) {
            string _value = FGJson.ToJson(documentOrFields);
            var request = new StorageRequestBuilder()
                                        .Build(12, database, collection)
                                        .Add("key", key)
                                        .Add("value", value)
                                        .Add("document_or_fields", _value);
            AuthorizeAndSend<ServiceResponse>(request, callback);
        }

        public void UpdateDocuments(string database, string collection, Query query, object documentOrFields, Action<ServiceResponse> callback) {
            string value = FGJson.ToJson(documentOrFields);
            var request = new StorageRequestBuilder()
                                        .Build(13, database, collection, query)
                                        .Add("document_or_fields", value);
            AuthorizeAndSend<ServiceResponse>(request, callback);
        }

        /// <summary>
        /// Counting uses its own action codes, one without a filter and one with a Query.
        /// </summary>
        public void DocumentsCount(string database, string collection, Action<DocumentsCountResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(18, database, collection);
            AuthorizeAndSend<DocumentsCountResponse>(request, callback);
        }

        public void DocumentsCount(string database, string collection, Query query, Action<DocumentsCountResponse> callback) {
             var request = new StorageRequestBuilder()
                                        .Build(19, database, collection, query);
            AuthorizeAndSend<DocumentsCountResponse>(request, callback);
        }

        /// <summary>
        /// Delete variants share the collection fields and differ in filter: a document_id, none,
        /// or a key/value match.
        /// </summary>
        public void DeleteDocument(string database, string collection, string id, Action<ServiceResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(15, database, collection)
                                        .Add("document_id", id);
            AuthorizeAndSend<ServiceResponse>(request, callback);
        }

        public void DeleteDocuments(string database, string collection, Action<ServiceResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(16, database, collection);
            AuthorizeAndSend<ServiceResponse>(request, callback);
        }

        public void DeleteDocuments(string database, string collection, string key, string value, Action<ServiceResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(17, database, collection)
                                        .Add("key", key)
                                        .Add("value", value);
            AuthorizeAndSend<ServiceResponse>(request, callback);
        }

        /// <summary>
        /// Map and reduce functions are passed through as strings, unchecked here.
        /// </summary>
        public void MapReduce(string database, string collection, string mapFunction, string reduceFunction, Action<MapReduceResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Build(20, database, collection)
                                        .Add("map_fn", mapFunction)
                                        .Add("reduce_fn", reduceFunction);
            AuthorizeAndSend<MapReduceResponse>(request, callback);
        }

        /// <summary>
        /// Builds its request directly instead of through Build, so it carries action 1 and the
        /// credentials but no database, collection or token field.
        /// </summary>
        private void Authorize(Action<AuthorizeResponse> callback) {
            var request = new StorageRequestBuilder()
                                        .Add("action", 1)
                                        .Add("api_key", apiKey)
                                        .Add("api_secret", apiSecret);
            Send<AuthorizeResponse>(request, callback);
        }

        /// <summary>
        /// Wraps the caller's callback. A reply with error code AUTH002 clears the cached token
        /// before the callback runs, and the failed result is still passed on unchanged, with no
        /// retry.
        /// </summary>
        private void Send<T>(IRequest request, Action<T> callback) where T : ServiceResponse, new() {
            protocol.Send<T>(request, (T result) => {
                if ("AUTH002".Equals(result.ErrorCode)) {
                    this.token = string.Empty;
                }
                callback(result);
            });
        }

        /// <summary>
        /// Takes one of two paths. With a cached token, the token is attached and the request goes
        /// out at once. Otherwise Authorize runs first and the request is sent from inside its
        /// callback. Two calls made before the first authorization returns both see an empty token,
        /// and each authorizes separately.
        /// </summary>
        private void AuthorizeAndSend<T>(IRequest request, Action<T> callback) where T : ServiceResponse, new() {
            if (!string.IsNullOrEmpty(this.token)) {
                request.Add("token", this.token);
                Send<T>(request, callback);
            } else {
                Authorize((AuthorizeResponse r) => {
                    // Only an explicit true counts as success. The new token is stored before
                    // sending, so later calls reuse it.
                    if (r.IsSuccess == true) {
                        this.token = r.SessionToken;
                        request.Add("token", this.token);
                        Send<T>(request, callback);
                    } else {
                        // On authorization failure the data request is never sent. A fresh T
                        // carries the authorization error code and message back, so the caller's
                        // callback still fires with its own response type.
                        var result = new T();
                        result.IsSuccess = false;
                        result.ErrorCode = r.ErrorCode;
                        result.ErrorMessage = r.ErrorMessage;
                        callback(result);
                    }
                });
            }
        }
    }
}
