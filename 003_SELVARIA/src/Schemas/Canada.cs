namespace SELVARIA.Schemas
{
    /// <summary>
    /// Manitoba and the Northwest Territories take all their rules from Canada.
    /// </summary>
    [SchemaAttribute("MB")]
    class Manitoba : Canada { }

    [SchemaAttribute("NT")]
    class NorthwestTerritory : Canada { }
}
