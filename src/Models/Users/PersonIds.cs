/*
 * Pairs the acting user's id with the id of a person record.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class PersonIds
    {
        public int CurrentUserID { get; set; } 
        public int PersonInfo_ID { get; set; }  
    }
}
