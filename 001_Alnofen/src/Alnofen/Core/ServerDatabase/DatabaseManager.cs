using System;
using Plugin.Firebase.Firestore;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Alnofen.Models;
using Alnofen.Helper;
using Xamarin.Essentials;
using System.Reflection;

namespace Alnofen.Core.ServerDatabase
{
    /// <summary>
    /// Reads copy the document id into a property of the result, named by NameOfIDProperty or
    /// "DocumentName" when that is empty.
    /// </summary>
    public static class DatabaseManager{
		 

		#pragma warning disable CS1998
		public static void Connect(){
			 
		}

		/// <summary>
		/// Getting one document in one collection.
		/// </summary>
		/// <returns>the desired object</returns>
		public static async Task<T> ReadOnlineDocument<T>(string collection, string documentId, string NameOfIDProperty="")
		{
			// Source.Server makes the read come from the server, not the local cache.
			var usr = await CrossFirebaseFirestore.Current
				.GetDocument(collection + "/" + documentId)
				.GetDocumentSnapshotAsync<T>(Source.Server);

				var Output = usr.Data;
				try
	            {
	            	// The id is converted with Convert.ChangeType to the property's own type, so a
	            	// non-string id property also works when the conversion succeeds.
	            	var IDProperty = NameOfIDProperty == "" ? "DocumentName" : NameOfIDProperty;
					PropertyInfo prop = Output.GetType().GetProperty(IDProperty);
					prop.SetValue(Output, Convert.ChangeType(usr.Reference.Id, prop.PropertyType), null);
				}
				catch{ // if this function is still be called but the class doesnt need a doc name then it will skip silently
					Output = usr.Data;
				}
			

			return Output;
		}

		/// <summary>
		/// Getting one document in one collection.
		/// </summary>
		/// <returns>the desired object</returns>
		public static async Task<T> ReadLocalDocument<T>(string collection, string documentId,string NameOfIDProperty="")
		{
			// Source.Cache reads only what is already cached on the device.
			var usr = await CrossFirebaseFirestore.Current
				.GetDocument(collection + "/" + documentId)
				.GetDocumentSnapshotAsync<T>(Source.Cache);
				
				var Output = usr.Data;
				try
	            {
	            	var IDProperty = NameOfIDProperty == "" ? "DocumentName" : NameOfIDProperty;
					PropertyInfo prop = Output.GetType().GetProperty(IDProperty);
					prop.SetValue(Output, Convert.ChangeType(usr.Reference.Id, prop.PropertyType), null);
				}
				catch{ // if this function is still be called but the class doesnt need a doc name then it will skip silently
					Output = usr.Data;
				}

			return Output;
		}

		/// <summary>
		/// Gets all the documents in a collection
		/// </summary>
		/// <param name="CollectionName"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static async Task<List<T>> ReadOnlineData<T>(string collectionName, string NameOfIDProperty="")
		{
			// An empty collection gives an empty list.
			var users=  (await CrossFirebaseFirestore.Current
				.GetCollection(collectionName)
				.GetDocumentsAsync<T>(Source.Server)).Documents.ToList();

			var usrs = new List<T>();
			// Each document is added exactly once, with its id set or as deserialized, in the
			// order the query returned them.
			foreach(var usr in users){
				var Output = usr.Data;
				try
	            {
	            	var IDProperty = NameOfIDProperty == "" ? "DocumentName" : NameOfIDProperty;
					PropertyInfo prop = Output.GetType().GetProperty(IDProperty);
					prop.SetValue(Output, Convert.ChangeType(usr.Reference.Id, prop.PropertyType), null);
					usrs.Add(Output);
				}
				catch{ // if this function is still be called but the class doesnt need a doc name then it will skip silently
					Output = usr.Data;
					usrs.Add(Output);
				}
			}
			return usrs;
		}

		/// <summary>
		/// Gets the latest document in a collection
		/// </summary>
		/// <param name="CollectionName"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static async Task<List<T>> ReadOnlineDataLatest<T>(string collectionName, string LatestTimePropertyName, DateTimeOffset LatestTime,string NameOfIDProperty="")
		{

			// Any failure, offline included, returns an empty list, which looks the same to the
			// caller as "no newer documents".
			try
            {
				// WhereGreaterThan is strict, so a document whose time equals LatestTime is not
				// returned again.
				var users=  (await CrossFirebaseFirestore.Current
				.GetCollection(collectionName)
				.WhereGreaterThan(LatestTimePropertyName,LatestTime) // this is the latest time registered locally in this user's phone
				.GetDocumentsAsync<T>(Source.Server)).Documents.ToList();

				var usrs = new List<T>();
				foreach(var usr in users){
					var Output = usr.Data;
					try
		            {
		            	var IDProperty = NameOfIDProperty == "" ? "DocumentName" : NameOfIDProperty;
						PropertyInfo prop = Output.GetType().GetProperty(IDProperty);
						prop.SetValue(Output, Convert.ChangeType(usr.Reference.Id, prop.PropertyType), null);
						usrs.Add(Output);
					}
					catch{ // if this function is still be called but the class doesnt need a doc name then it will skip silently
						Output = usr.Data;
						usrs.Add(Output);
					}
				}
				return usrs;
           	}
           	catch(Exception ex)
            {   
                return new List<T>();
            }

			
		}

		/// <summary>
		/// Gets all the documents in a collection from the backup of the app in the local database
		/// </summary>
		/// <param name="CollectionName"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static async Task<List<T>> ReadLocalData<T>(  string CollectionName, string NameOfIDProperty="")
		{
			// Only cached documents are read, so this can be empty before the first online read.
			var users=  (await CrossFirebaseFirestore.Current
				.GetCollection(CollectionName)
				.GetDocumentsAsync<T>(Source.Cache)).Documents.ToList();

			var usrs = new List<T>();
			foreach(var usr in users){
				var Output = usr.Data;
				try
	            {
	            	var IDProperty = NameOfIDProperty == "" ? "DocumentName" : NameOfIDProperty;
					PropertyInfo prop = Output.GetType().GetProperty(IDProperty);
					prop.SetValue(Output, Convert.ChangeType(usr.Reference.Id, prop.PropertyType), null);
					usrs.Add(Output);
				}
				catch{ // if this function is still be called but the class doesnt need a doc name then it will skip silently
					Output = usr.Data;
					usrs.Add(Output);
				}
			}
			return usrs;
		}

		/// <summary>
		/// Adding a single document (Auto Id)
		/// </summary>
		/// <param name="TheObject"></param>
		/// <returns></returns>
		/// 
		public static async Task<string> AddDocument<T>( T TheObject, string CollectionName)
		{	
			try
			{
               // Only public instance properties marked with FirestorePropertyAttribute are
               // written, keyed by the C# property name. List<string> and Dictionary<string,long>
               // values go through JsonSerialize.Serialize before writing.
               var props = TheObject.GetType()
                         .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(prop => Attribute.IsDefined(prop, typeof(FirestorePropertyAttribute)))
                         .ToDictionary(prop=> prop.Name,prop => prop.PropertyType!=typeof(List<string>) && prop.PropertyType!=typeof(Dictionary<string,long>) ? prop.GetValue ( TheObject  , null) : JsonSerialize.Serialize<object>(prop.GetValue ( TheObject  , null)));
                // Set after the property map, so the server timestamp always replaces any
                // LatestTime value from the object. This is the field a time-based read filters on
                // when given "LatestTime".
                props["LatestTime"] = FieldValue.ServerTimestamp();
                IDocumentReference result =  await CrossFirebaseFirestore.Current.GetCollection(CollectionName).AddDocumentAsync(props);
					
				
		        return result.Id;
			}
			catch(Exception ex){
                string msg = ex.Message;
				throw ex;
			}
		  
		}

		/// <summary>
		/// Here List&lt;string&gt; and Dictionary&lt;string,long&gt; values are written as they
		/// are, without JsonSerialize. Merge keeps existing fields that the object does not carry.
		/// </summary>
		public static async Task AddDocumentWithCustomID<T>( T TheObject, string CollectionName, string CustomID)
		{	
			try
			{
               var props =  TheObject.GetType()
                             .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                             .Where(prop => Attribute.IsDefined(prop, typeof(FirestorePropertyAttribute)))
                             .ToDictionary(prop=> (object)prop.Name,prop=> prop.GetValue ( TheObject  , null));
                 props["LatestTime"] = FieldValue.ServerTimestamp();
                 await CrossFirebaseFirestore.Current.GetDocument(CollectionName + "/" + CustomID).SetDataAsync(props, SetOptions.Merge());
				

				
			}
			catch(Exception ex){
                throw;
			}
		  
		}

		public static async Task UpdateDocument<T>(  T TheObject, string CollectionName,string documentId)
		{

			try
			{
                
               var props = TheObject.GetType()
                             .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                             .Where(prop => Attribute.IsDefined(prop, typeof(FirestorePropertyAttribute)))
                             .ToDictionary(prop=> (object)prop.Name,prop => prop.PropertyType!=typeof(List<string>) && prop.PropertyType!=typeof(Dictionary<string,long>) ? prop.GetValue ( TheObject  , null) : JsonSerialize.Serialize<object>(prop.GetValue ( TheObject  , null)));
                props["LatestTime"] = FieldValue.ServerTimestamp();
               
                // UpdateDataAsync fails when the document does not exist yet, unlike the merge set
                // above.
                await CrossFirebaseFirestore.Current.GetDocument(CollectionName + "/" + documentId).UpdateDataAsync(props);    
				
			} catch (Exception ex) {
				string msg = ex.Message;
				throw;
			}
		}
    }
}
