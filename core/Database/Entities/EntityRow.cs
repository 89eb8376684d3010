using SQLite;

namespace LannoDor.Database.Entities
{
    /// <summary>
    /// One stored entity: its JSON under the key "{Type}/{id}", Type being the full type name.
    /// </summary>
    [Table("Entities")]
    public class EntityRow
    {
        [PrimaryKey]
        public string Key { get; set; }

        [Indexed]
        public string Type { get; set; }

        public string Json { get; set; }
    }
}
