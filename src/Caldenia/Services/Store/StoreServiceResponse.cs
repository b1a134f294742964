/*
 * Data shapes for store and ranking replies, plus a base response with a helper that turns a JSON
 * array in the reply into a typed list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Caldenia.Services.store {
    public class User {

        [JsonProperty("userId")]
        public long userID { get; set; }

        [JsonProperty("userName")]
        public string username { get; set; }

        [JsonProperty("statsName")]
        public string statsName { get; set; }

        [JsonProperty("statsValue")]
        public double statsValue { get; set; }

        public User() {
        }
    }

    /// <summary>
    /// Adds a rank to the user fields; both are read from camelCase JSON keys.
    /// </summary>
    public class RankedUser : User {

        [JsonProperty("rank")]
        public long rank { get; set; }

        public RankedUser() {
        }
    }

    public class UserStats {

        [JsonProperty("statsName")]
        public string statsName { get; set; }

        [JsonProperty("rank")]
        public long rank { get; set; }

        public UserStats() {
        }
    }

   public class StoreServiceResponse : ServiceResponse
    {
        public StoreServiceResponse() {
        }

        /// <summary>
        /// Re-serializes each child token and deserializes it as T. A missing key gives an empty
        /// list, and {"users":[{...},{...}]} with jsonParam "users" gives two items in order.
        /// </summary>
        protected List<T> castToArray<T>(JObject jobject, string jsonParam)
        {
            List<T> items = new List<T>();
            JToken value;
            if (jobject.TryGetValue(jsonParam, out value))
            {
                if (value != null)
                {
                    foreach (var val in value)
                    {
                        T element = JsonConvert.DeserializeObject<T>(FGJson.ToJson(val));
                        items.Add(element);
                    }
                }
            }
            return items;
        }

    }
}
