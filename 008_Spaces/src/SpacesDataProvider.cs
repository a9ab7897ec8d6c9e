using System;
using Spaces.Data;

namespace Spaces
{
    /// <summary>
    /// Gives the data provider that the spaces/spaces section names as defaultProvider. Its type
    /// attribute must be assembly-qualified (e.g. "Spaces.Data.MySqlDataProvider, SpacesData"),
    /// since the core does not reference the provider assemblies. The type is built once with
    /// (databaseOwner, connectionString); databaseOwner defaults to "dbo".
    /// </summary>
    public static class SpacesDataProvider
    {
        private static ISpacesProvider instance = null;
        private static readonly object padlock = new object();

        public static ISpacesProvider Instance()
        {
            if (instance == null)
            {
                lock (padlock)
                {
                    if (instance == null)
                        instance = CreateInstance(Config.GetConfig());
                }
            }
            return instance;
        }

        private static ISpacesProvider CreateInstance(Config config)
        {
            Provider provider;
            if (config.DefaultProvider == null || !config.Providers.TryGetValue(config.DefaultProvider, out provider))
                throw new ApplicationException(string.Format("The data provider \"{0}\" is not configured.", config.DefaultProvider));

            Type type = Type.GetType(provider.Type);
            if (type == null)
                throw new ApplicationException(string.Format("The data provider type \"{0}\" could not be loaded.", provider.Type));

            string databaseOwner = provider.Attributes["databaseOwner"];
            if (string.IsNullOrEmpty(databaseOwner))
                databaseOwner = "dbo";
            string connectionString = provider.Attributes["connectionString"];

            return (ISpacesProvider)Activator.CreateInstance(type, databaseOwner, connectionString);
        }
    }
}
