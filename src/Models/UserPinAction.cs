/*
 * Kind of local pin change recorded for sync: deletion or addition.
 */
namespace BingleMaps.Models
{
    public enum UserPinAction
    {
        Delete,
        Add
    }
}
