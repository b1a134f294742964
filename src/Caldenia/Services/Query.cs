/*
 * Pairs criteria with an optional list of projected field names and serializes both. Criteria must
 * be set before any value method is called.
 */
using System.Collections.Generic;

namespace Caldenia.Services {
    public class Query
    {
        public CriteriaBuilder Criteria { get; set; }
        public List<string> Projection { get; set; }

        public Query() {

        }

        public string CriteriaValue() {
            return this.Criteria.Value();
        }

        public string ProjectionValue() {
            return FGJson.ToJson(this.Projection);
        }

        /// <summary>
        /// The criteria are serialized first, so "query" holds a JSON string nested inside the
        /// outer JSON.
        /// </summary>
        public string QueryValue() {
            return FGJson.ToJson(new Dictionary<string,object>{
                {"query", this.Criteria.Value()},
                {"projection", this.Projection}
            });
        }
    }
}
