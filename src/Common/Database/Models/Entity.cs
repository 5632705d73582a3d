namespace welbeTra.Core.Common.Database.Models
{
    /// <summary>
    /// Base of every table class. The table name comes from its [Table] attribute and the primary key
    /// from its [Key] property.
    /// </summary>
    public abstract class Entity
    {
    }
}
