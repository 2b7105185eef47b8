namespace SoftwareUpdate
{
    /// <summary>
    /// Internal enum to track the rendering format.
    /// </summary>
    internal enum ChangelogFormat 
    { 
        /// <summary>
        /// Explicit values keep stored or cast numbers stable if members are reordered.
        /// </summary>
        Text = 0, 
        Markdown = 1 
    }
}
