/*
 * Holds one element's name, description and size.
 */
namespace SELVARIA.CAC
{
    public class Element
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Size { get; set; }
    }
}
