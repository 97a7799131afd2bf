namespace OneLineConfig.Business
{
    /// <summary>
    /// The links of one item, keyed by page and AN number, as they stood before renumbering
    /// shifted them.
    /// </summary>
    internal class OriginalValues
    {
        public string PageName { get; set; }

        public short ANNum { get; set; }

        public int Value1 { get; set; }

        public int Value2 { get; set; }

        public int Value3 { get; set; }
    }
}
