namespace OneLineConfig.Business
{
    /// <summary>
    /// One property change made by auto-numbering: which item, which property, and its value
    /// before and after.
    /// </summary>
    public class UpdatedGenie
    {
        /// <summary>
        /// The kind of the changed item.
        /// </summary>
        public GenieType TypeOfGenie { get; set; }

        /// <summary>
        /// The AN number of the changed item.
        /// </summary>
        public short ANNum { get; set; }

        /// <summary>
        /// The page of the changed item.
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// The name of the changed property.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// The property's text before the change.
        /// </summary>
        public string OriginalValue { get; set; }

        /// <summary>
        /// The property's text after the change.
        /// </summary>
        public string NewValue { get; set; }
    }
}
