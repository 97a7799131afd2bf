namespace OneLineConfig.Business
{
    /// <summary>
    /// Base class for a generic model.
    /// </summary>
    public class GenericGenieInformation
    {
        /// <summary>
        /// The identifier used to uniquely identify the genie in the formula.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// The ID property.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The ID2 property.
        /// </summary>
        public string ID2 { get; set; }

        /// <summary>
        /// The Equip property.
        /// </summary>
        public string Equip { get; set; }

        /// <summary>
        /// The Node1 property.
        /// </summary>
        public string Node1 { get; set; }

        /// <summary>
        /// The Node2 property.
        /// </summary>
        public string Node2 { get; set; }

        /// <summary>
        /// The Node3 property.
        /// </summary>
        public string Node3 { get; set; }

        /// <summary>
        /// The Active property.
        /// </summary>
        public string Active { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>

        public GenericGenieInformation(string identifier)
        {
            // The rest start as empty strings rather than null, so readers get "" for properties
            // never set.
            Identifier = identifier;
            ID = string.Empty;
            ID2 = string.Empty;
            Equip = string.Empty;
            Node1 = string.Empty;
            Node2 = string.Empty;
            Node3 = string.Empty;
            Active = string.Empty;
        }

        /// <summary>
        /// Set the specified property.
        /// </summary>
        /// <param name="propertyID"></param>
        /// <param name="value"></param>
        public void SetProperty(string propertyID, string value)
        {
            // A null or empty name is ignored rather than throwing.
            if (string.IsNullOrEmpty(propertyID))
            {
                return;
            }

            // Matching ignores case: "node1" and "Node1" set the same property. Unknown names are
            // silently ignored.
            switch (propertyID.ToUpperInvariant())
            {
                case "ID":
                    // The value is stored as given and may be null, replacing the empty-string
                    // default.
                    ID = value;
                    break;
                case "ID2":
                    ID2 = value;
                    break;
                case "EQUIP":
                    Equip = value;
                    break;
                case "NODE1":
                    Node1 = value;
                    break;
                case "NODE2":
                    Node2 = value;
                    break;
                case "NODE3":
                    Node3 = value;
                    break;
                case "ACTIVE":
                    Active = value;
                    break;
            }
        }
    }
}
