/*
 * Typed replies for document-store operations. Each subclass names its result fields with
 * JsonProperty and overrides PopulateObject. The override runs the base population first, then
 * reads its own key from the reply JObject only when that key is present. A missing key leaves the
 * property at its default, such as null or a Count of 0.
 */
using System.Collections.Generic;
using System.Linq;
using Caldenia.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Caldenia.Services {
    /// <summary>
    /// Adds nothing beyond ServiceResponse; every store reply below derives from it.
    /// </summary>
    public class StorageResponse : ServiceResponse
    {
        public StorageResponse() {

        }

    }

    public class InsertDocumentResponse : StorageResponse
    {
        [JsonProperty("document_id")]
        public string Id { get; set; }

        public InsertDocumentResponse() {

        }

        public override void PopulateObject(JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["document_id"] != null)
                this.Id = jobject["document_id"].Value<string>();
        }
    }

     public class InsertDocumentsResponse : StorageResponse
    {
        [JsonProperty("document_ids")]
        public List<string> Ids { get; set; }

        public InsertDocumentsResponse() {

        }

        public override void PopulateObject(JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["document_ids"] != null) {
                // Values<string>() converts each array element to a string, so ["a","b"] gives a
                // two-item list in server order.
                this.Ids = jobject["document_ids"].Values<string>().ToList();
            }
        }
    }

    public class UpsertDocumentResponse : StorageResponse
    {
        [JsonProperty("document_id")]
        public string Id { get; set; }

        public UpsertDocumentResponse() {

        }

        public override void PopulateObject(JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["document_id"] != null)
                this.Id = jobject["document_id"].Value<string>();
        }
    }

    public class FindCollectionsResponse : StorageResponse
    {
        [JsonProperty("collections")]
        public string[] Collections { get; set; }

        public FindCollectionsResponse() {

        }

        public override void PopulateObject(JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["collections"] != null) {
               // Same conversion as the id list, but collected into an array of collection names.
               this.Collections = jobject["collections"].Values<string>().ToArray();
            }
        }
    }

    public class FindDocumentResponse : StorageResponse
    {
        [JsonProperty("document")]
        public object Document { get; set; }

        public FindDocumentResponse() {

        }

        public override void PopulateObject(JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["document"] != null) {
                // The as cast yields null when "document" holds anything other than a JSON object,
                // leaving Document null.
                var document = jobject["document"] as JObject;
               this.Document = document;
            }
        }
    }

    public class FindDocumentsResponse : StorageResponse
    {
        [JsonProperty("documents")]
        public object[] Documents { get; set; }

        public FindDocumentsResponse() {

        }

        public override void PopulateObject(JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["documents"] != null) {
                // OfType<JObject> keeps only object elements, so [{"a":1}, 5, {"b":2}] yields two
                // documents, which stay JObject instances rather than a model type.
                var documents = jobject["documents"] as JArray;

               this.Documents = documents.Children().OfType<JObject>().ToArray();
            }
        }
    }

    public class DocumentsCountResponse : StorageResponse
    {
        /// <summary>
        /// Stays 0 when the reply lacks documents_count, the same value an empty collection
        /// reports.
        /// </summary>
        [JsonProperty("documents_count")]
        public int Count { get; set; }

        public DocumentsCountResponse() {

        }

        public override void PopulateObject(JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["documents_count"] != null) {
                this.Count = jobject["documents_count"].Value<int>();
            }
        }
    }

    /// <summary>
    /// Declares its fields only through JsonProperty attributes and has no PopulateObject override
    /// of its own.
    /// </summary>
    public class MapReduceResponse : StorageResponse
    {
        [JsonProperty("documents_count")]
        public int Count { get; set; }

        [JsonProperty("map_reduce_result")]
        public object[] MapReduceResult { get; set; }
    }
}
