namespace Enable_Tool_NG
{
    /// <summary>Save production data from the ECU.</summary>
    class ProductionData
    {
        /// <summary>Gets or sets the year of production.</summary>
        internal string ProdYear { get; set; }

        /// <summary>Gets or sets the month of production.</summary>
        internal string ProdMonth { get; set; }

        /// <summary>Gets or sets the day of production.</summary>
        internal string ProdDay { get; set; }

        /// <summary>Gets or sets the manufactured project Id.</summary>
        internal string ProjectId { get; set; }

        /// <summary>Gets or sets the manufactured variant Id.</summary>
        internal string VariantId { get; set; }

        /// <summary>Gets or sets the production info 4.</summary>
        internal string ProdInfo4 { get; set; }

        /// <summary>
        /// Gets or sets the production info 5.
        /// </summary>
        internal string ProdInfo5 { get; set; }

        /// <summary>
        /// Gets or sets the Hardware magic code.)
        /// </summary>
        internal string HwMagicCode { get; set; }
    }
}
