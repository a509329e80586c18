/*
 * Loads the list of feedback message types from the server and submits user feedback to the
 * server's "Feedback" collection. AllMessageTypes holds data only after the awaited fetch in
 * InitialiseFeedback has finished; SendFeedback needs no prior call.
 */
using Alnofen.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alnofen.Core.UserFeedback
{
    public static class ManageFeedback
    {

        public static List<string> AllMessageTypes { get; set; }

        public static async void InitialiseFeedback()
        {
            AllMessageTypes = await GetFeedbackTypes();
        }

        /// <summary>
        /// Reads the "messagetypeid" document of the "Feedback" collection as a MessateTypeId and
        /// copies its MessageTypes into a new list.
        /// </summary>
        private static async Task<List<string>> GetFeedbackTypes()
        {
            var msgids = await ServerDatabase.DatabaseOperation.GetDocumentServer<MessateTypeId>("Feedback", "messagetypeid");
            return msgids.MessageTypes.ToList();
        }

        public static async Task<bool> SendFeedback(Feedback feedbackmessage)
        {
            // Rejects feedback whose message or type is null or empty, without contacting the
            // server.
            if ((Validate(feedbackmessage.Message) && Validate(feedbackmessage.MessageType)) == false)
            {
                return false;
            }

            //Not Yet solved
            feedbackmessage.Solved = false;
            // An empty returned document id counts as a failed write and surfaces as an exception
            // rather than as false.
            if (await ServerDatabase.DatabaseOperation.AddDocumentToCollectionAutoId<Feedback>("Feedback", feedbackmessage) == "")
            {
                throw new System.Exception("The feedback could not be sent");
            }
            return true;
        }

        private static bool Validate(string str)
        {
            if (str == null)
            {
                return false;
            }

            if (str == "")
            {
                return false;
            }

            if (str.Length < 1)
            {
                return false;
            }

            return true;
        }
    }
}
