/*
 * Holds a list of message type names; MessageTypes stays null until assigned.
 */
using System.Collections.Generic; 

namespace Alnofen.Models
{
    public class MessateTypeId
    {
        public MessateTypeId()
        {
        }
        public List<string> MessageTypes { get; set; }
    }
}
