/*
 * Static helpers over the Firestore plugin (`CrossFirebaseFirestore.Current`) that address
 * documents by "collection/id" paths. Every write path sets, merges or increments data and also
 * stamps a "LatestTime" field with a server timestamp, mostly through the single-property
 * `UpdateDocument` overload. `GetAllLatestdocumentsServer` later filters on that timestamp. Reads
 * pick `Source.Cache` or `Source.Server` and unwrap snapshot `Data` into lists. Most list reads
 * swallow errors and return an empty list, while single-document reads and most writes pass
 * exceptions on to the caller.
 */
using System;
using System.Collections.Generic;
using Plugin.Firebase.Firestore;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Alnofen.Helper.JsonSerialize;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Alnofen.Helper;
using Alnofen.Models;
using Plugin.LocalNotification;

namespace Alnofen.Core.ServerDatabase
{
    public static class DatabaseOperation
    {
        /// <summary>
        /// Add a document to a collection with user created Id
        /// </summary>
        /// <param name="CollectionName"></param>
        /// <param name="DocumentId"></param>
        /// <param name="model"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static async Task AddDocumentToCollectionCustomId<T>(string CollectionName, string DocumentId, T model)
        {
            
            try
            {
            	// The path is built by joining collection and id with "/", so `DocumentId` becomes
            	// the last path segment.
            	var documentreference = CrossFirebaseFirestore.Current.GetDocument(CollectionName+ "/"+ DocumentId);
            	var id = documentreference.Id;
                
                  // Without `SetOptions`, `SetDataAsync` replaces the whole document, so fields
                  // absent from the model are removed.
                  await documentreference
                .SetDataAsync(model);
                // This is a second, separate write. If it fails, the data written above stays and
                // the exception reaches the caller through the `throw` below.
                await UpdateDocument(CollectionName, id, "LatestTime", FieldValue.ServerTimestamp());
                
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // `throw;` rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Add a document to collection with automatic Id
        /// </summary>
        /// <param name="CollectionName"></param>
        /// <param name="model"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        /// 
        public static async Task<string> AddDocumentToCollectionAutoId<T>(string CollectionName, T model)
        {
            var con = CrossFirebaseFirestore.Current;
            // `id` stays empty until a reference exists, which lets the catch block know whether
            // there is anything to roll back.
            string id = "";
            try
            {
                 
                // `CreateDocument` only generates a reference with a new id and writes nothing
                // yet; the first write is `SetDataAsync` below.
                IDocumentReference result = con
                .GetCollection(CollectionName)
                .CreateDocument();
                id = result.Id;
                // `Merge` keeps any existing fields not present in the model. For a fresh id there
                // are none, so this acts as a plain create.
                await result.SetDataAsync(model, SetOptions.Merge());

                await UpdateDocument(CollectionName,id,"LatestTime",FieldValue.ServerTimestamp());

                return result.Id;


            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // If either write failed after an id was generated, the partly written document is
                // deleted. The caller then gets an empty id instead of an exception. An exception
                // thrown by the delete itself is not caught here.
                if(id!="")
                    await con.GetDocument(CollectionName + "/" + id).DeleteDocumentAsync();
               return "";
            }
        }
        
        /// <summary>
        /// Updates entire document
        /// </summary>
        /// <param name="CollectionName"></param>
        /// <param name="documentId"></param>
        /// <param name="model"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static async Task UpdateDocument<T>(string CollectionName, string documentId,T model)
        {
            var con = CrossFirebaseFirestore.Current;
            try
            {
                 // `SetOptions.Merge()` overwrites only the fields present in the model and
                 // creates the document if it is missing.
                 await con
                .GetDocument(CollectionName+ "/"+ documentId)
                .SetDataAsync(model, SetOptions.Merge());
                
                await UpdateDocument(CollectionName,documentId,"LatestTime",FieldValue.ServerTimestamp());
                
                    
                 
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Updates a specific property in the document
        /// </summary>
        /// <param name="CollectionName"></param>
        /// <param name="documentId"></param>
        /// <param name="PropertyName"></param>
        /// <param name="PropertyValue"></param>
        /// <returns></returns>
        public static async Task UpdateDocument(string CollectionName, string documentId,string PropertyName,object PropertyValue)
        {
            var con = CrossFirebaseFirestore.Current;
            try
            {
                 
                // `UpdateDataAsync` changes just this one field, and Firestore rejects an update
                // on a document that does not exist. The add and set methods only call this after
                // their own write has created the document.
                await  con.GetDocument(CollectionName+ "/" + documentId).UpdateDataAsync((PropertyName,PropertyValue));



            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                throw;
            }

        }
        /// <summary>
        /// Getting all documents in one collection in Cache
        /// </summary>
        /// <returns>List of the desired object</returns>
        public static async Task<List<T>> GetAlldocumentsCache<T>(string CollectionName)
        {
            var con = CrossFirebaseFirestore.Current;
            try
            {
                // `Source.Cache` reads only the local Firestore cache and makes no network
                // request. An empty cache and a failed read both come back as an empty list.
                IQuerySnapshot<T> usr = await CrossFirebaseFirestore.Current
                .GetCollection(CollectionName)
                .GetDocumentsAsync<T>(Source.Cache);

                return usr.Documents.Select(data=>data.Data).ToList();
            }
            catch (Exception ex)
            {
            	string msg = ex.Message;
                return new List<T>();
            }

             
        }

        /// <summary>
        /// Getting all documents in one collection in Server
        /// </summary>
        /// <returns>List of the required object</returns>
        public static async Task<List<T>> GetAlldocumentsServer<T>(string CollectionName)
        {
            
            try
            {
            	
            	
                IQuerySnapshot<T> usr = await CrossFirebaseFirestore.Current
                .GetCollection(CollectionName)
                .GetDocumentsAsync<T>(Source.Server);

                return usr.Documents.Select(data=>data.Data).ToList();
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return new List<T>();
            }




        }

        /// <summary>
        /// Getting all documents in one collection in Server as snapshot
        /// </summary>
        /// <returns>List of the required object</returns>
        public static async Task<List<IDocumentSnapshot<T>>> GetAlldocumentsSnapshotServer<T>(string CollectionName)
        {
            try
            {
                IQuerySnapshot<T> usr = await CrossFirebaseFirestore.Current
                .GetCollection(CollectionName)
                .GetDocumentsAsync<T>(Source.Server);
                // Returns the snapshots themselves rather than `Data`, so callers can also read
                // each `Reference.Id`.
                return usr.Documents.ToList() ;}

            catch (Exception ex)
            {
                string msg = ex.Message;
                return new List<IDocumentSnapshot<T>>();
            }

        }

        /// <summary>
        /// Getting all users in one collection in Server limited
        /// </summary>
        /// <returns>List of the required object</returns>
        public static async Task<UserDocument<T>> GetLimitedDocumentsServer<T>(string CollectionName, int limit)
        {
            var con = CrossFirebaseFirestore.Current;
            var userdoc = new UserDocument<T>();
            // A `limit` of 0 means the whole collection, unordered, with `DocumentIds` left as an
            // empty list. Any other value takes the ordered branch.
            if (limit == 0)
            {
                try
                {
                    IQuerySnapshot<T> users = await con
                    .GetCollection(CollectionName)
                    .GetDocumentsAsync<T>(Source.Server);

                    // The loading dialog is shown only after the download has finished.
                    UserDiologs.ShowLoading("Unzipping all resources...");
                    userdoc.DocumentIds = new List<string>(); 
                    userdoc.LimitedUsers = users.Documents.Select(x => x.Data).ToList();
                    userdoc.DownloadTime = new DateTimeOffset(DateTime.UtcNow);
                    return userdoc;

                }
                catch (Exception ex)
                {
                    string msg = ex.Message;

                    return userdoc;
                }
            }
            else
            {
                try
                {
                // The whole collection is downloaded, ordered by "ContriCoin" with the
                // `descending` flag set. The limit is applied afterwards on the client.
                IQuerySnapshot<T> users = await con
                    .GetCollection(CollectionName).OrderBy("ContriCoin", true)              
                    .GetDocumentsAsync<T>(Source.Server);


                    // `DocumentIds` holds the ids of every downloaded document, while
                    // `LimitedUsers` holds only the first `limit` items. For 50 documents and a
                    // limit of 10, that gives 50 ids and 10 objects, and the first 10 ids match
                    // the objects. A negative limit makes `Take` return nothing.
                    userdoc.DocumentIds = users.Documents.Select(x => x.Reference.Id).ToList();
                    userdoc.LimitedUsers = users.Documents.Take(limit).Select(x => x.Data).ToList();
                    userdoc.DownloadTime = new DateTimeOffset(DateTime.UtcNow);
                    return userdoc;

                }
                catch (Exception ex)
                {
                    string msg = ex.Message;

                    // On failure this branch returns a new, empty `UserDocument`, not the partly
                    // filled one.
                    return new UserDocument<T>();
                }
            }
        }

        /// <summary>
        /// Getting all documents associated with the passed Ids
        /// </summary>
        /// <param name="CollectionName"></param>
        /// <param name="ids"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static async Task<List<T>> GetDocumentsWithIdsServer<T>(string CollectionName, List<string> ids)
        {
            var snapshots = new List<IDocumentSnapshot<T>>();
            var con = CrossFirebaseFirestore.Current;
            Debug.Print("Downloading snapshots " + DateTime.Now.ToString("H:m:s:fff"));
            // Each id is fetched in its own sequential server request. Ids that fail (for example
            // a network error) are skipped silently, so the result can be shorter than `ids` and
            // positions need not line up with it.
            foreach (string id in ids)
            {
                try
                {
                    var usr = await con
                                  .GetDocument(CollectionName + "/" + id)
                                  .GetDocumentSnapshotAsync<T>(Source.Server);
                    snapshots.Add(usr);
                }
                catch{
                     
                }
            }
            
            return GetElements(snapshots);
        }

        /// <summary>
        /// Unwraps snapshot `Data` one item at a time, so a snapshot whose `Data` throws is dropped
        /// instead of failing the whole list.
        /// </summary>
        private static List<T> GetElements<T>(List<IDocumentSnapshot<T>> docs)
        {
            Debug.Print("Converting snapshots to Users " + DateTime.Now.ToString("H:m:s:fff"));
            var users = new List<T>();
            foreach (IDocumentSnapshot<T> doc in docs)
            {
                try
                {
                    users.Add(doc.Data);
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                }
            }
            return users;
        }

        /// <summary>
        /// Getting the documents in one collection in Server
        /// </summary>
        /// <returns>List of the required object</returns>
        public static async Task<List<T>> GetBatchDocumentsServer<T>(string CollectionName, int limit, T model)
        {
            var con = CrossFirebaseFirestore.Current;
            try
            {
                // `LimitedTo` without an `OrderBy` returns the first `limit` documents in
                // Firestore's default order, which is by document id.
                IQuerySnapshot<T> usr = await con
                .GetCollection(CollectionName)
                .LimitedTo(limit)
                .GetDocumentsAsync<T>(Source.Server);

                return usr.Documents.Select(data=>data.Data).ToList();
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return new List<T>();
            }
        }

        /// <summary>
        /// Increments a specific property in the document
        /// </summary>
        /// <param name="CollectionName"></param>
        /// <param name="documentId"></param>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static async Task WriteIncreament<T>(string CollectionName, string documentId, string property, long value)
        {
            var con = CrossFirebaseFirestore.Current;
            try
            {
                // The increment and the timestamp go in one update call, so both apply together or
                // neither does.
                await con
                    .GetDocument(CollectionName + "/" + documentId)
                    .UpdateDataAsync((property, FieldValue.IntegerIncrement(value)), ("LatestTime", FieldValue.ServerTimestamp()));
           
            }
            catch (Exception ex)
            {

            }

        }

        public static async Task<bool> WriteIncreament(string CollectionName, string documentId, Dictionary<string,long> propValues)
        {
            var con = CrossFirebaseFirestore.Current;
            try
            {
                // Builds one update map from all the increments plus the timestamp. For example,
                // {"Coins": 5, "Likes": -1} becomes two `IntegerIncrement` entries and
                // "LatestTime" in a single write.
                var props = new Dictionary<object, object>();
                foreach(var p in propValues.Keys){
                    props.Add(p,FieldValue.IntegerIncrement(propValues[p]));
                }
                // If `propValues` already has a "LatestTime" key, `Add` throws
                // `ArgumentException`, which the catch turns into `false`.
                props.Add("LatestTime",FieldValue.ServerTimestamp());

                await con
                    .GetDocument(CollectionName + "/" + documentId)
                    .UpdateDataAsync(props);
                // `true` means the update was sent and acknowledged. `false` means any exception,
                // from building the map or from the write.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// Getting the latest documents in one select collection in Server
        /// </summary>
        /// <returns>List of the required object</returns>
        public static async Task<List<T>> GetAllLatestdocumentsServer<T>(string CollectionName,DateTimeOffset latestTime)
        {
            
            var con = CrossFirebaseFirestore.Current;

            try
            {

                // The comparison is strict, so documents stamped exactly at `latestTime` are
                // excluded. Documents without a "LatestTime" field never match the filter.
                var usrlist = await con
                .GetCollection(CollectionName)
                .WhereGreaterThan("LatestTime", latestTime)
                .GetDocumentsAsync<T>(Source.Server);


                return usrlist.Documents.Select(data=>data.Data).ToList();
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return new List<T>();
            }
        }

        

        public static async Task<T> GetDocumentCache<T>(string CollectionName, string documentId)
        {
             try{

                
                    // A document that is not in the local cache makes this read fail, and that
                    // failure reaches the caller.
                    IDocumentSnapshot<T> usr = await CrossFirebaseFirestore.Current
                        .GetDocument(CollectionName + "/" + documentId)
                        .GetDocumentSnapshotAsync<T>(Source.Cache);

                    return usr.Data;

                }
                catch(Exception ex){
                    
                    // `throw ex` rethrows the same exception, but its stack trace then starts at
                    // this line.
                    throw ex;
                }
                
        }

        public static async Task<T> GetDocumentServer<T>(string CollectionName, string documentId)
        {

             try{
                    // Always reads from the server, so it needs network access, and errors reach
                    // the caller unlike in the list readers above.
                    IDocumentSnapshot<T> usr = await CrossFirebaseFirestore.Current
                        .GetDocument(CollectionName + "/" + documentId)
                        .GetDocumentSnapshotAsync<T>(Source.Server);

                    return usr.Data;

                }
                catch(Exception ex){
                    throw ex;
                }

        }
    }
}
