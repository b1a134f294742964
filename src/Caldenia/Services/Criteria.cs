/*
 * Static shorthand for composing query criteria. Each call creates a fresh CriteriaBuilder holding
 * one condition: either a bare key/value pair or a key mapped to a one-entry operator dictionary
 * such as {"$gt": value}. And/Or gather the dictionaries of other builders into a list under
 * "$and" or "$or". Builders nest freely, so Or(Eq("a",1), Gt("b",2)) yields
 * {"$or":[{"a":1},{"b":{"$gt":2}}]}.
 */
using System.Collections.Generic;

namespace Caldenia.Services {
    public static class Criteria {

        /// <summary>
        /// Stores each input builder's own dictionary, not a copy, so a later Add on an input
        /// builder also changes the combined criteria. With no arguments the "$and" list is empty.
        /// </summary>
        public static CriteriaBuilder And(params CriteriaBuilder[] queries) {
            var builder = new CriteriaBuilder();
            var list = new List<Dictionary<string,object>>();
            foreach (var query in queries) list.Add(query.GetCriteria());
            builder.Add("$and", list);
            return builder;
        }

        public static CriteriaBuilder Or(params CriteriaBuilder[] queries) {
            var builder = new CriteriaBuilder();
            var list = new List<Dictionary<string,object>>();
            foreach (var query in queries) list.Add(query.GetCriteria());
            builder.Add("$or", list);
            return builder;
        }

        public static CriteriaBuilder ElemMatch(string key, CriteriaBuilder query) {
            return new CriteriaBuilder().Build(key, "$elemMatch", query.GetCriteria());
        }

        public static CriteriaBuilder Eq(string key, object value) {
           return new CriteriaBuilder().Build(key, value);
        }

        public static CriteriaBuilder Exists(string key) {
            return new CriteriaBuilder().Build(key, "$exists", true);
        }

        public static CriteriaBuilder Gt(string key, object value) {
            return new CriteriaBuilder().Build(key, "$gt", value);
        }

        public static CriteriaBuilder Gte(string key, object value) {
            return new CriteriaBuilder().Build(key, "$gte", value);
        }

        public static CriteriaBuilder Lt(string key, object value) {
            return new CriteriaBuilder().Build(key, "$lt", value);
        }

        public static CriteriaBuilder Lte(string key, object value) {
            return new CriteriaBuilder().Build(key, "$lte", value);
        }

        public static CriteriaBuilder Ne(string key, object value) {
            return new CriteriaBuilder().Build(key, "$ne", value);
        }

        /// <summary>
        /// The params array itself becomes the operand of "$in", so calling with no values stores
        /// an empty array.
        /// </summary>
        public static CriteriaBuilder In(string key, params object[] values) {
            return new CriteriaBuilder().Build(key, "$in", values);
        }

        public static CriteriaBuilder Nin(string key, params object[] values) {
            return new CriteriaBuilder().Build(key, "$nin", values);
        }
    }
}
