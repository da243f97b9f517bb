/*
 * Exposes the Ready string from this assembly's embedded resources, looked up by the resource
 * manager for the current UI culture.
 */
namespace SELVARIA.Shared.Properties
{
    internal static class Resources
    {
        private static readonly System.Resources.ResourceManager resourceManager =
            new System.Resources.ResourceManager("SELVARIA.Shared.Properties.Resources", typeof(Resources).Assembly);

        internal static string Ready
        {
            get { return resourceManager.GetString("Ready"); }
        }
    }
}
