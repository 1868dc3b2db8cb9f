using System;

namespace BackupManager.Storage
{
    /// <summary>
    /// An upsert keeps the stored value of such a property when the new value is null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DoNotUpdateIfIsNullAttribute : Attribute
    {
    }
}
