/*
 * Exercises a document-storage client against a running server from inside a Unity scene, logging
 * each response and throwing when an expected condition fails. Start runs the query-builder check
 * at once and then launches five coroutines together; each waits its own fixed delay from that
 * same moment, so the groups run roughly in the order insert, then find and map-reduce, then
 * update, then delete. Every test reads a database name, a collection name and its inputs from a
 * JSON file under the resources path, calls one Storage method, and checks the response in a
 * callback. The docId field carries the id from the single-document insert to the later find,
 * update, upsert and delete tests.
 */
using System.Collections;
using System.Collections.Generic;
using Caldenia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace Caldenia.BAAS.Test
{
	/// <summary>
	/// Holds one shared Storage client and one shared docId for all tests, so the coroutines depend
	/// on each other through that field and on the server's state left by earlier groups.
	/// </summary>
	public class StorageTest : MonoBehaviour
	{
		private static string DEFAULT_API_KEY = "YOUR_API_KEY";
		private static string DEFAULT_API_SECRET = "YOUR_API_SECRET";
		/// <summary>
		/// Application.dataPath points inside the project in the editor, so these paths resolve
		/// only when the Scripts/Test/Resources folder exists at that spot on disk. It is read when a
		/// test runs, since the engine refuses it while the scene is loading.
		/// </summary>
		private static string RESOURCES_PREFIX { get { return Application.dataPath + "/Scripts/Test/Resources/"; } }

		/// <summary>
		/// Static initializers run in textual order, so httpProtocol and the two credential strings
		/// must stay declared above storage, which reads all three when it is built.
		/// </summary>
		private static HttpProtocol httpProtocol = new HttpProtocol("http://203.0.113.10", "8875");
		private static Storage storage = new Storage(DEFAULT_API_KEY, DEFAULT_API_SECRET, httpProtocol);

		/// <summary>
		/// Both insert calls run inside StartCoroutine itself, before the first yield;
		/// WaitForSeconds(0) then only suspends the coroutine for one frame before it ends.
		/// </summary>
		private IEnumerator TestInsertMethods()
		{
			TestInsertDocument();
			TestInsertDocuments();
			yield return new WaitForSeconds(0);
		}

		/// <summary>
		/// Starts empty and is set only by the TestInsertDocument callback. The id-based tests take
		/// a parameter of the same name that hides this field, so they see the value passed in, not
		/// a later update.
		/// </summary>
		private string docId = string.Empty;

		/// <summary>
		/// The 10-second wait gives the insert callback time to store docId; docId is read only
		/// after the wait, so it is whatever that callback has set by then, or still the empty
		/// string if no response has arrived.
		/// </summary>
		private IEnumerator TestFindMethods()
		{
			yield return new WaitForSeconds(10.0f);
			TestGetDocumentsCount();
			TestGetDocuments();
			TestGetDocumentsWithPaging();
			TestFindDocumentByID(docId);
			TestFindDocumentsByKeyValue();
			TestFindDocumentsByQuery();
			TestFindDocumentsByQueryWithPaging();
			TestFindDocumentsCountByQuery();
		}

		/// <summary>
		/// Waits 15 seconds from Start, 5 seconds after the find group, so updates run against
		/// documents that the finds have already been checked against.
		/// </summary>
		private IEnumerator TestUpdateMethods()
		{
			yield return new WaitForSeconds(15.0f);
			TestUpdateDocumentById(docId);
			TestUpdateDocumentByIdWithNewFields(docId);
			TestUpdateDocumentsByQuery();
			TestUpdateDocumentsByKeyValue();
			TestUpsertDocument(docId);
		}

		/// <summary>
		/// Waits 20 seconds from Start, after the update group. The id and key/value deletes run
		/// first; the extra 2 seconds (22 seconds in all) come before the delete-all, which empties
		/// the collection.
		/// </summary>
		private IEnumerator TestDeleteMethods()
		{
			yield return new WaitForSeconds(20.0f);
			TestDeleteDocumentById(docId);
			TestDeleteDocumentsByKeyValue();
			yield return new WaitForSeconds(2.0f);
			TestDeleteAllDocuments();
		}

		/// <summary>
		/// Map-reduce is timed with the find group at 10 seconds, after the inserts and before any
		/// update or delete.
		/// </summary>
		private IEnumerator TestOthers()
		{
			yield return new WaitForSeconds(10.0f);
			TestMapReduce();
		}
		/// <summary>
		/// The coroutines start in the same frame and their waits overlap rather than add up, so
		/// the order between groups comes only from the different delay lengths, not from the
		/// StartCoroutine order.
		/// </summary>
		private void Start()
		{
			// Runs synchronously and sends nothing to the server; it only builds a query and logs
			// its serialized form.
			TestQueryBuilder();
			StartCoroutine(TestInsertMethods());
			StartCoroutine(TestFindMethods());
			StartCoroutine(TestUpdateMethods());
			StartCoroutine(TestOthers());
			StartCoroutine(TestDeleteMethods());
		}

		public void TestQueryBuilder()
		{
			Query query = new Query();
		    // The query matches either a document with Name "Jordan" that has a company field, or
		    // one with Name "Casey", AGE above 18 and below 35 but not 19 (so whole ages 20 to
		    // 34), an Interest of Programming or Gaming, and no Interest of movies.
		    query.Criteria = Criteria.Or(
		                Criteria.And(
		                        Criteria.Eq("Name", "Jordan"),
		                        Criteria.Exists("company")
		                ),
		                Criteria.And(
		                        Criteria.Eq("Name", "Casey"),
		                        Criteria.Gt("AGE", 18),
		                        Criteria.Lt("AGE", 35),
		                        Criteria.Ne("AGE", 19),
		                        Criteria.In("Interest", "Programming", "Gaming"),
		                        Criteria.Nin("Interest", "movies")
		                )
				);
			// Limits the returned fields to Name and Company; note this uses "Company" while the
			// criteria test the lowercase "company" field.
			query.Projection = new List<string>{"Name", "Company"};

		    // Logs the projection and criteria as the Query class renders them, so this line shows
		    // the exact text sent to the server for such a query.
		    Debug.Log("Complex Query => projection:" + query.ProjectionValue() + ", criteria:" + query.CriteriaValue());
		}

		public void TestInsertDocuments()
		{
			string resPath = RESOURCES_PREFIX + "insert_json.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
            // The "document" entry is itself a JSON string nested inside the file, so it is parsed
            // a second time into a field map before being sent.
            Dictionary<string, object> document = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["document"]);

			// Wraps the one parsed document in a list to use the batch insert; success here is
			// judged only by a non-null Ids list, not by IsSuccess.
			storage.InsertDocuments(data["db_name"],
			                        data["collection_name"],
			                        new List<object>{document},
			                        response =>
			                        {
			                            Debug.Log("InsertDocuments callback => " + JsonConvert.SerializeObject(response));
			                            Assert(response.Ids != null, "InsertDocuments failed.");
			                        });
		}


		/// <summary>
		/// Reads the same input file as TestInsertDocuments, so each run inserts the same document
		/// twice, once through each insert method.
		/// </summary>
		public void TestInsertDocument()
		{
			string resPath = RESOURCES_PREFIX + "insert_json.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
            Dictionary<string, object> document = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["document"]);

			storage.InsertDocument(data["db_name"],
                data["collection_name"],
			                       document,
			                       response =>
			                       {
			                           const bool expected = true;
			                           Debug.Log("InsertDocument callback => " + JsonConvert.SerializeObject(response));
			                           // The id is stored before the asserts, so docId is set even
			                           // when the IsSuccess check throws. Passing null as the
			                           // first message gives the exception its default .NET text.
			                           docId = response.Id;
			                           Assert(response.IsSuccess == expected, null);
			                           Assert(docId != null, "InsertDocument failed.");
			                       });

		}

		public void TestUpsertDocument(string docId)
		{
			string resPath = RESOURCES_PREFIX + "update_document_by_id.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
			// Only the in-memory dictionary is changed here; the upsert call below takes the
			// document, not this entry.
			data["document_id"] = docId;
            Dictionary<string, object> document = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["document"]);

			// Unlike the update tests, no id or query is passed, so which stored document is
			// matched rests on the document's own contents.
			storage.UpsertDocument(data["db_name"],
                data["collection_name"],
                document,
			                       response =>
			                       {
			                           const bool expected = true;
			                           Debug.Log("UpsertDocument callback => " + JsonConvert.SerializeObject(response));
			                           Assert(response.IsSuccess == expected, "UpsertDocument failed.");
			                       });

		}

		/// <summary>
		/// Reads its fields from a "keys" entry rather than "document", and updates the same docId
		/// just after TestUpdateDocumentById has.
		/// </summary>
		public void TestUpdateDocumentByIdWithNewFields(string docId)
		{
			string resPath = RESOURCES_PREFIX + "upsert_keys.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
			var document = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["keys"]);

			storage.UpdateDocument(data["db_name"],
				data["collection_name"],
				docId,					
				document,
				response =>
				{
					const bool expected = true;
					Debug.Log("UpdateDocumentByIdWithNewFields callback => " + JsonConvert.SerializeObject(response));
					Assert(response.IsSuccess == expected, "UpdateDocumentByIdWithNewFields failed.");
				});

		}


		public void TestUpdateDocumentById(string docId)
		{
			string resPath = RESOURCES_PREFIX + "update_document_by_id.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
			var document = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["document"]);

			storage.UpdateDocument(data["db_name"],
				                      data["collection_name"],
				                      docId,
				                      document,
				                      response =>
				                      {
				                          const bool expected = true;
				                          Debug.Log("UpdateDocumentById callback => " + JsonConvert.SerializeObject(response));
			                              Assert(response.IsSuccess == expected, "UpdateDocumentById failed.");
				                      });

		}


		public void TestUpdateDocumentsByQuery()
		{
			string resPath = RESOURCES_PREFIX + "update_document_by_query.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
			Query query = new Query();
			// CriteriaBuilder turns the JSON query string from the file into the criteria tree,
			// the same structure TestQueryBuilder builds by hand.
			query.Criteria = new CriteriaBuilder().Build(data["query"]);
			var document = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["document"]);
			string dbName = data["db_name"];
			string collectionName = data["collection_name"];

			storage.UpdateDocuments(dbName,
			                        collectionName,
			                        query,
			                        document,
				                    response =>
				                    {
				                        const bool expected = true;
				                        Debug.Log("UpdateDocumentsByQuery callback => " + JsonConvert.SerializeObject(response));
			                            Assert(response.IsSuccess == expected, "UpdateDocumentsByQuery failed.");
				                    });
		}

		public void TestUpdateDocumentsByKeyValue()
		{
			string resPath = RESOURCES_PREFIX + "upsert_document_by_key_value.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
			var document = JsonConvert.DeserializeObject<Dictionary<string, object>>(data["document"]);

			// Uses the overload that takes a key and a value in place of a Query, matching
			// documents whose field equals that value.
			storage.UpdateDocuments(data["db_name"],
				                    data["collection_name"],
				                    data["key"],
				                    data["value"],
				                    document,
				                    response =>
				                    {
				                        const bool expected = true;
				                        Debug.Log("UpateDocumentByKeyValue callback => " + JsonConvert.SerializeObject(response));
			                            Assert(response.IsSuccess == expected, "UpdateDocumentByKeyValue failed.");
				                    });
		}

		/// <summary>
		/// Lists the collections in a database; passes only when the call reports success and
		/// returns a non-null collection list.
		/// </summary>
		public void TestGetCollections()
		{
			string resPath = RESOURCES_PREFIX + "find_all_collections.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			storage.FindCollections(data["db_name"],
				                    response =>
				                    {
				                        const bool expected = true;
				                        Debug.Log("GetCollections callback => " + JsonConvert.SerializeObject(response));
				                        Assert(response.IsSuccess == expected, null);
				                        Assert(response.Collections != null, "GetCollections failed.");
				                    });
		}

		/// <summary>
		/// Fetches the whole collection; an empty list still passes, since only null Documents
		/// fails.
		/// </summary>
		public void TestGetDocuments()
		{
			string resPath = RESOURCES_PREFIX + "find_all_documents.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			storage.FindDocuments(data["db_name"],
				                  data["collection_name"],
				                  response =>
				                  {
				                      const bool expected = true; 
				                      Debug.Log("GetDocuments callback => " + JsonConvert.SerializeObject(response));
				                      Assert(response.IsSuccess == expected, null);
				                      Assert(response.Documents != null, "GetDocuments failed.");
				                  });
		}

		public void TestGetDocumentsWithPaging()
		{
			string resPath = RESOURCES_PREFIX + "find_all_documents_paging.json";
			// Read as object values because offset and limit are numbers in the file; Json.NET
			// yields boxed integers such as long, which Convert.ToInt32 accepts where a direct
			// cast to int would throw.
			var data = ResourceHelper.Read<Dictionary<string, object>>(resPath);

			string dbName = (string)data["db_name"];
			string collectionName = (string)data["collection_name"];
			int offset = System.Convert.ToInt32(data["offset"]);
			int limit = System.Convert.ToInt32(data["limit"]);

			// The Storage overload takes limit before offset. With offset 5 and limit 10 in the
			// file, the call gets 10 then 5.
			storage.FindDocuments(dbName,
			                      collectionName,
			                      limit,
			                      offset,
			                      response =>
			                      {
			                          const bool expected = true;
			                          Debug.Log("GetDocumentsWithPaging callback => " + JsonConvert.SerializeObject(response));
			                          Assert(response.IsSuccess == expected, null);
			                          Assert(response.Documents != null, "GetDocumentsWithPaging failed.");
			                      });
		}

		public void TestFindDocumentByID(string docId)
		{
			string resPath = RESOURCES_PREFIX + "find_document_by_id.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			// Uses the docId parameter captured when the find group started; if it is still empty,
			// the server is asked for a document with an empty id.
			storage.FindDocument(data["db_name"],
				                 data["collection_name"],
				                 docId,
				                 response =>
				                 {
				                     const bool expected = true;
				                     Debug.Log("FindDocumentByID callback => " + JsonConvert.SerializeObject(response));
				                     Assert(response.IsSuccess == expected, null);
				                     Assert(response.Document != null, "FindDocumentByID failed.");
				                 });
		}

		public void TestFindDocumentsByKeyValue()
		{
			string resPath = RESOURCES_PREFIX + "find_documents_by_key_value.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			// Key and value are both strings from the file, so the match is against the value's
			// string form.
			storage.FindDocuments(data["db_name"],
				                  data["collection_name"],
				                  data["key"],
				                  data["value"],
				                  response =>
				                  {
				                      const bool expected = true;
				                      Debug.Log("FindDocumentsByKeyValue callback => " + JsonConvert.SerializeObject(response));
				                      Assert(response.IsSuccess == expected, null);
			                      	  Assert(response.Documents != null, "FindDocumentsByKeyValue failed.");
				                  });
		}

		public void TestFindDocumentsByQuery()
		{
			string resPath = RESOURCES_PREFIX + "find_documents_by_query.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
			Query query = new Query();
			query.Criteria = new CriteriaBuilder().Build(data["query"]);

			storage.FindDocuments(data["db_name"],
				                  data["collection_name"],
			                      query,
			                      response =>
			                      {
			                          const bool expected = true;
			                          Debug.Log("FindDocumentsByQuery callback => " + JsonConvert.SerializeObject(response));
			                          Assert(response.IsSuccess == expected, null);
			                          Assert(response.Documents != null, "FindDocumentsByQuery failed.");
			                      });
		}

		/// <summary>
		/// Same query file as TestFindDocumentsByQuery, plus a projection down to the nested
		/// "state.buildings" path.
		/// </summary>
		public void TestFindDocumentsByQueryWithProjection()
		{			
            string resPath = RESOURCES_PREFIX + "find_documents_by_query.json";
            var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);
			Query query = new Query();
			query.Criteria = new CriteriaBuilder().Build(data["query"]);
			query.Projection = new List<string>{"state.buildings"};

			storage.FindDocuments(data["db_name"],
				                  data["collection_name"],
			                      query,
			                      response =>
			                      {
			                          const bool expected = true;
			                          Debug.Log("FindDocumentsByQueryWithProjection callback => " + JsonConvert.SerializeObject(response));
			                          Assert(response.IsSuccess == expected, null);
			                          Assert(response.Documents != null, "FindDocumentsByQueryWithProjection failed.");
			                      });
		}

		public void TestFindDocumentsByQueryWithPaging()
		{
			string resPath = RESOURCES_PREFIX + "find_documents_by_query_with_paging.json";
			var data = ResourceHelper.Read<Dictionary<string, object>>(resPath);

			Query query = new Query();
			// The query, db name and collection name come out of the object dictionary as strings
			// and need explicit casts; the cast throws if the file holds any other JSON type
			// there.
			query.Criteria = new CriteriaBuilder().Build((string)data["query"]);

			var offset = System.Convert.ToInt32(data["offset"]);
			var limit = System.Convert.ToInt32(data["limit"]);
			// As in TestGetDocumentsWithPaging, limit is passed before offset.
			storage.FindDocuments((string)data["db_name"],
				                  (string)data["collection_name"],
			                      query,
			                      limit,
			                      offset,
			                      response =>
			                      {
			                          const bool expected = true;
			                          Debug.Log("FindDocumentsByQueryWithPaging callback => " + JsonConvert.SerializeObject(response));
			                          Assert(response.IsSuccess == expected, null);
			                          Assert(response.Documents != null, "FindDocumentsByQueryWithPaging failed.");
			                      });
		}

		public void TestFindDocumentsCountByQuery()
		{
			string resPath = RESOURCES_PREFIX + "get_count_by_query.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath); 
			Query query = new Query();
			query.Criteria = new CriteriaBuilder().Build(data["query"]);

			storage.DocumentsCount(data["db_name"],
				                   data["collection_name"],
				                   query,
				                   response =>
				                   {
				                       const bool expected = true;
				                       Debug.Log("FindDocumentsCountByQuery callback => " + JsonConvert.SerializeObject(response));
				                       Assert(response.IsSuccess == expected, null);
				                       // Requires at least one matching document, so an empty
				                       // match fails even when the server reports success.
				                       Assert(response.Count > 0, "FindDocumentsCountByQuery failed.");
				                   });
		}

		public void TestGetDocumentsCount()
		{
			string resPath = RESOURCES_PREFIX + "find_all_documents_count.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			// Counts every document; it runs 10 seconds after Start, when the inserts should have
			// added at least one, which the Count > 0 check depends on.
			storage.DocumentsCount(data["db_name"], data["collection_name"],
			                           response =>
			                           {
			                               const bool expected = true;
			                               Debug.Log("GetDocumentsCount callback => " + JsonConvert.SerializeObject(response));
			                               Assert(response.IsSuccess == expected, null);
			                               Assert(response.Count > 0, "GetDocumentsCount failed.");
			                           });
		}

		public void TestDeleteAllDocuments()
		{
			string resPath = RESOURCES_PREFIX + "delete_all_documents.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			// Removes every document in the named collection; it runs last, 22 seconds after
			// Start, so later runs start from an empty collection.
			storage.DeleteDocuments(data["db_name"],
				                    data["collection_name"],
				                    response =>
				                    {
				                        const bool expected = true;
				                        Debug.Log("DeleteAllDocuments callback => " + JsonConvert.SerializeObject(response));
				                        Assert(response.IsSuccess == expected, "DeleteAllDocuments failed.");
				                    });
		}

		public void TestDeleteDocumentById(string docId)
		{
			string resPath = RESOURCES_PREFIX + "delete_document_by_id.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			storage.DeleteDocument(data["db_name"],
				                   data["collection_name"],
				                   docId,
				                   response =>
				                   {
				                       const bool expected = true;
									   Debug.Log("DeleteDocumentById => " + JsonConvert.SerializeObject(response));
				                       Assert(response.IsSuccess == expected, "DeleteDocumentById failed.");
				                   });
		}

		public void TestDeleteDocumentsByKeyValue()
		{
			string resPath = RESOURCES_PREFIX + "delete_document_by_key_value.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			// Runs right after the id-based delete, with no wait between them, in the same
			// coroutine step.
			storage.DeleteDocuments(data["db_name"],
				                    data["collection_name"],
				                    data["key"],
				                    data["value"],
				                    response =>
				                    {
				                        const  bool expected = true;
				                        Debug.Log("DeleteDocumentsByKeyValue callback => " + JsonConvert.SerializeObject(response));
				                        Assert(response.IsSuccess == expected, "DeleteDocumentsByKeyValue failed.");
				                    });
		}

		public void TestMapReduce()
		{
			string resPath = RESOURCES_PREFIX + "map_reduce.json";
			var data = ResourceHelper.Read<Dictionary<string, string>>(resPath);

			// The map and reduce functions are read from the file as plain strings and passed
			// through unchanged.
			storage.MapReduce(data["db_name"], data["collection_name"], data["map_fn"], data["reduce_fn"],
			                      response =>
			                      {
			                          const bool expected = true;
			                          Debug.Log("MapReduce callback => " + JsonConvert.SerializeObject(response));
			                          Assert(response.IsSuccess == expected, "MapReduce failed.");
			                      });
		}

		/// <summary>
		/// Throws a plain System.Exception on failure; inside a response callback it surfaces
		/// wherever Storage invokes that callback, not in the test method that made the request.
		/// </summary>
		private static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				throw new System.Exception(message);
			}
		}
	}
}
