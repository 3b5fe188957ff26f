/*
 * Describes one profile by title, id and order; BaseType starts as Custom while Type keeps its
 * enum default.
 */
using System;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class ProfileSettings
    {
        public ProfileSettings()
        {
            BaseType = ProfileType.Custom;
        }

        public string Title { get; set; }

        public string Id { get; set; }

        public int Order { get; set; }

        public ProfileType Type { get; set; }

        public ProfileType BaseType { get; set; }
    }
}
