/*
 * Lazy, thread-safe singleton that only holds a settable IGroupsService reference, which stays
 * null until some caller assigns it.
 */
using System;

namespace CyvaVan.Common.Shared.Settings
{
    public sealed class GroupsServiceProvider
    {
        private static readonly Lazy<GroupsServiceProvider> lazy = new Lazy<GroupsServiceProvider>(() => new GroupsServiceProvider(), true);

        public static GroupsServiceProvider Instance => lazy.Value;

        private GroupsServiceProvider()
        {
        }

        public IGroupsService GroupsService { get; set; }
    }
}
