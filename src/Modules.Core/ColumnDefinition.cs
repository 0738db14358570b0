namespace Modules.Core
{
    /// <summary>
    /// A column of the PLU list view.
    /// </summary>
    public class ColumnDefinition
    {
        /// <summary>
        /// The column's key, e.g. "ptu".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The column of the PLU table.
        /// </summary>
        public string ColumnName { get; set; }
    }
}
