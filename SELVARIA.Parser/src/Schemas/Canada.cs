namespace SELVARIA.Schemas
{
    /// <summary>
    /// The rules shared by the Canadian provinces: those of the base schema.
    /// </summary>
    class Canada : Schema { }

    /// <summary>
    /// Manitoba and the Northwest Territories take all their rules from Canada.
    /// </summary>
    [SchemaAttribute("MB")]
    class Manitoba : Canada { }

    [SchemaAttribute("NT")]
    class NorthwestTerritory : Canada { }
}
