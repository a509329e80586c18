/*
 * Reads and writes string settings in SecureStorage through two static helpers that log storage
 * failures and swallow them. The constructor defaults the three instance properties to false, 0
 * and "valid".
 */
using System;
using System.Threading.Tasks;

using Alnofen.Helper;

using Xamarin.Forms;
using Xamarin.Essentials;

namespace Alnofen.Models
{
    public class Setting
    {
        public Setting()
        {
            rating = false;
            useCount = 0;
            status = "valid";
        }
        /// <summary>
        /// async void, so callers cannot tell when or whether the write finished. The value is
        /// stored as value.ToString(), so a null value throws inside the try and is only logged.
        /// </summary>
        public static async void SaveSetting(string key, object value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value.ToString());
            }
            catch (Exception ex)
            {
               Debug.Print("Failed to store the '" + value + "' value in memory. \n" + ex.Message);
            }
        }

        public static async Task<string> RetrieveSetting(string key)
        {
            try
            {
                return await SecureStorage.GetAsync(key);
            }
            catch (Exception ex)
            {
                Debug.Print("Failed to retrive the value with the key = '" + key + "' in memory. \n" + ex.Message);
                // A failed read returns an empty string, which callers cannot tell apart from a
                // stored empty value.
                return "";
            }
        }

        public bool rating { get; set; }
        public int useCount { get; set; }
        public string status { get; set; }
    }
}
