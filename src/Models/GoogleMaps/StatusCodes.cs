/*
 * Status values a response can report; OK is declared first, making it the default.
 */
namespace BingleMaps.Models.GoogleMaps
{
    public enum StatusCodes
    {
        OK,
        UNKNOWN_ERROR,
        ZERO_RESULTS,
        OVER_QUERY_LIMIT,
        REQUEST_DENIED,
        INVALID_REQUEST,
        MAX_WAYPOINTS_EXCEEDED,
        NOT_FOUND
    }
}
