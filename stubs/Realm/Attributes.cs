// Stand-in for the Realm .NET package: the model attributes, CollectionExtensions.Move and the Realms.Sync namespace.
using System;
using System.Collections.Generic;

namespace Realms
{
    /// <summary>Keeps members through linking; nothing for the store to do.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;

        public bool Conditional;

        public PreserveAttribute()
        {
        }

        public PreserveAttribute(bool allMembers, bool conditional)
        {
            AllMembers = allMembers;
            Conditional = conditional;
        }
    }

    /// <summary>Marks the property whose value Realm.Find looks objects up by.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IndexedAttribute : Attribute
    {
    }

    /// <summary>The property is not stored: the store neither copies nor watches it.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoredAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class MapToAttribute : Attribute
    {
        /// <summary>The stored name; the store and its file keep properties by their own names.</summary>
        public MapToAttribute(string mapping)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WovenPropertyAttribute : Attribute
    {
    }

    public static class CollectionExtensions
    {
        /// <summary>Moves the item to the index: removed first, then inserted there.</summary>
        public static void Move<T>(this IList<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(index, item);
        }
    }
}

namespace Realms.Sync
{
    /// <summary>The app only imports this namespace; it needs no synchronised realms.</summary>
    public abstract class SyncConfigurationBase : RealmConfigurationBase
    {
    }
}
