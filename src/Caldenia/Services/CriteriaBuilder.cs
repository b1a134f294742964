/*
 * Accumulates criteria in a key-to-value dictionary, filled from raw JSON, plain pairs or operator
 * pairs, and serializes it on demand. Every entry passes through Add, so the null checks and
 * duplicate-key behaviour apply the same way to all of them.
 */
using System;
using System.Collections.Generic;

namespace Caldenia.Services {

    public class CriteriaBuilder
    {
        private readonly Dictionary<string,object> criteria = new Dictionary<string,object>();

        public CriteriaBuilder() {

        }

        /// <summary>
        /// Each top-level property of the parsed JSON becomes one entry holding its JToken value;
        /// nested objects are kept whole, not flattened.
        /// </summary>
        public CriteriaBuilder Build(string query) {
            foreach (var pair in Newtonsoft.Json.Linq.JObject.Parse(query)) Add(pair.Key, pair.Value);
            return this;
        }

        public CriteriaBuilder Build(string key, object value) {
            
            Add(key, value);
            
            return this;
        }

        public CriteriaBuilder Build(string field, string op, object value) {

            var operators = new Dictionary<string,object>();
            operators.Add(op, value);
            Add(field, operators); 
            
            return this;
        }

        public CriteriaBuilder Add(string key, object value) {
            if (value == null) {
                throw new System.ArgumentNullException("value");
            }
            if (key == null) {
                throw new ArgumentNullException("key");
            }
            // Dictionary.Add throws ArgumentException on a repeated key, so two conditions on one
            // field need And or a single operator dictionary.
            criteria.Add(key, value);
            return this;
        }

        public Dictionary<string,object> GetCriteria() {
            return criteria;
        }

        public string Value() {
            return FGJson.ToJson(criteria, Newtonsoft.Json.TypeNameHandling.None);
        }
    }
}
