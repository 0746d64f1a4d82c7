/*
 * Process-wide cache of MSI tables keyed by lowercased table name, which PAService uses to turn
 * table names into ids. Instance lazily creates a single object, but the dictionary is a static
 * field, so every caller reads and writes the same map. UpdateTables merges new tables into it and
 * never removes old keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using RestSharp;
using PackageAdvicesService.Services.Response;
using Infopulse.Common.Logging;
using PackageAdvicesService.Entities;

namespace PackageAdvicesService.Services.Cash
{
    internal class DataCache
    {
        private static DataCache instance = null;
        private static readonly Dictionary<string, MsiTable> msiTables = new Dictionary<string, MsiTable>();

        private DataCache()
        {
        }

        public static DataCache Instance()
        {
            return instance ?? (instance = new DataCache());
        }

        public Dictionary<string, MsiTable> MsiTables
        {
            get
            {
                return msiTables;
            }
        }

        public void UpdateTables(List<MsiTable> tables)
        {
            // A null list leaves the cache unchanged.
            if (tables != null)
            {
                tables.ForEach(table =>
                {
                    // Keys are lowercased with the invariant culture, and PAService lowercases its
                    // lookups the same way, so "Components" and "components" reach one entry. A
                    // later table with the same key replaces the stored one.
                    string key = table.Name.ToLowerInvariant();
                    if (msiTables.ContainsKey(key))
                    {
                        msiTables[key] = table;
                    }
                    else
                    {
                        msiTables.Add(key, table);
                    }
                });
            }
        }
    }
}
