namespace BingleMaps.Models.GoogleMaps
{
    /// <summary>
    /// Names are kept lowercase with underscores so they match the type strings in the JSON
    /// exactly. Renaming a member would break that match.
    /// </summary>
    public enum PlaceType
    {
        premise,  // present in Industrial parks and Office blocks.
        subpremise,  // it's not clear what this value means (present in Industrial parks and Office blocks, bus stations).
        street_number,
        route,
        locality,
        sublocality,
        political,
        administrative_area_level_1,
        administrative_area_level_2,
        administrative_area_level_3,
        country,
        postal_code,
        intersection,
        colloquial_area,
        neighborhood,
        natural_feature,
        airport,
        park,
        post_box,
        floor,
        room,
        geocode,  // present in bus stations, and in tramway stations (currently irrelevant).
        bus_station,
        transit_station,  // hasn't shown in results so far.
        establishment,
    }
}
