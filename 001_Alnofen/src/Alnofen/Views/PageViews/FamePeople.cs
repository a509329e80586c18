/*
 * Holds one user's name, message text and message date, each as an unvalidated string.
 */
namespace Alnofen.Views.PageViews
{
    public class FamePeople
    {
        public string username { get; set; }
        public string usermessage { get; set; }
        public string messagedate { get; set; }
    }
}
